// Prevention and healing abilities (issue 15) reached through their cards in solo games set up as the program sets them up.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Host;
using Xunit;
using static AbilityTests;

public class AbilitiesPreventionHealingTests
{
    /// <summary>Steps through combat with Space while the player is asked, until the condition holds.</summary>
    internal static void Until(Func<bool> done)
    {
        for (int i = 0; i < 150 && !done(); i++) Play.Do(Xenoshyft.Player.Ready || GameController.targetingAbility ? "wait 0.2" : "key Space", "wait 0.2");
        Assert.True(done());
    }

    internal static bool Reaction => Game.combatPhase == CombatPhase.REACTION && !Xenoshyft.Player.Ready;

    internal static void Use(Card c)
    {
        for (int i = 0; i < 4 && GameController.fullyZoomedCard != c.view; i++) Play.Do("click " + PathOf(c), "wait 0.1");   // the first may end the combat view
        Play.Do("click " + UI + "ActionButton", "wait 0.3");
    }

    internal static void DivAbility(int i)
    {
        Play.Do("click " + UI + "ActiveDivisionPanel/ActiveDivisionIcon", "wait 0.5");
        Play.Do("click " + ObjectPath.Of(Div.view.gameObject) + "/Abilities/Ability" + i, "wait 0.2");
    }

    /// <summary>Steps to the reveal of the enemy that waits for the player (its reveal effect pending), and ends the combat view.</summary>
    internal static Card AtReveal(CardID id)
    {
        Until(() => Game.combatPhase == CombatPhase.REVEAL && !Xenoshyft.Player.Ready && Div.lane.hiveLane[0].id == id && Div.lane.hiveLane[0].revealed);
        Card enemy = Div.lane.hiveLane[0];
        Play.Do("wait 1", "click " + PathOf(enemy), "wait 0.5");   // a click ends the combat view
        return enemy;
    }

    /// <summary>Drops an instant on the table (again if a click only ended the combat view) and aims it at the target.</summary>
    internal static void Cast(Card instant, Card target)
    {
        for (int i = 0; i < 3 && GameController.targetingAbility != instant.activeAbility; i++) Play.Do("drag " + PathOf(instant) + " " + Table, "wait 0.2");
        Click(target);
    }

    internal static void Click(Card c) => Play.Do("click " + PathOf(c), "wait 0.5");

    [Fact]
    public void MedBayShieldsAndEquipmentPreventAndHeal()
    {
        StartGame("MED BAY", 1, 1, new[] { CardID.SWAMP_PLATE, CardID.NANOBOT, CardID.TSP_LIFEGUARD_ARMOR, CardID.MED_PACK },
            new[] { CardID.REGENERATOR, CardID.SLIME_TITAN, CardID.SPORE_POD });
        List<Card> b = BuyAndDeploy(CardID.SWAMP_PLATE, CardID.NANOBOT, CardID.TSP_LIFEGUARD_ARMOR, CardID.MED_PACK, CardID.HUNTER_KILLER);
        Card plate = b[0], nano = b[1], tsp = b[2], medpack = b[3], hk = b[4], militia = InHand(CardID.MILITIA);
        Deploy(hk, 0); Deploy(militia, 1); Deploy(plate, 1); Deploy(tsp, 0); Deploy(nano, 0);
        Play.Do("wait 1");
        // Med Bay's first ability (DamagePrevention): 2 damage prevented on the Militia.
        DivAbility(0); Click(militia);
        Assert.Equal(2, militia.DmgPrevention);
        // Swamp Plate (EquipDmgPrevention): its wearer prevents 2 more.
        Use(plate);
        Assert.Equal(4, militia.DmgPrevention);
        // Nanobot (NanobotAbility), answered "+2 POWER": the wearer gets +2 power.
        int power = hk.power;
        Use(nano); Play.Do("click " + UI + "OptionalPanel/Answer0", "wait 0.3");
        Assert.Equal(power + 2, hk.power);
        // Med Bay's second ability (FullDamagePrevention): the Hunter Killer's next hit is shielded.
        DivAbility(1); Click(hk);
        Done();
        Until(() => Reaction && Div.lane.hiveLane[0].id == CardID.SLIME_TITAN);
        Assert.Equal(0, hk.damage);
        // The Slime Titan hits the Hunter Killer for 4 and the fight goes back to its reaction step.
        Until(() => Reaction && hk.damage > 0);
        Assert.Equal(4, hk.damage);
        // A Med Pack (Healing) dropped on the table heals 2 from a troop.
        Click(hk);   // a click ends the combat view
        Cast(medpack, hk);
        Assert.Equal(2, hk.damage);
        // TSP Lifeguard Armor (TSPHealing) heals a troop by half its wearer's HP (7: 4), then is discarded.
        Use(tsp); Click(hk);
        Assert.Equal((0, true), (hk.damage, tsp.IsInTrash));
        NoFaults();
    }

    [Fact]
    public void FieldHospitalShieldsAndHealsWhileArmorCancelsReveals()
    {
        StartGame("FIELD HOSPITAL", 1, 1, new[] { CardID.ARACHNE, CardID.PANDORA, CardID.FLASHBANG_ARMOR, CardID.MKIII_PLASMA_ARC_SHOTGUN, CardID.MED_PACK },
            new[] { CardID.SHOCKER, CardID.SMOKER, CardID.SCRAPPER }, ExpansionID.DREADMIRE);
        List<Card> b = BuyAndDeploy(CardID.ARACHNE, CardID.PANDORA, CardID.FLASHBANG_ARMOR, CardID.MKIII_PLASMA_ARC_SHOTGUN, CardID.MED_PACK, CardID.HYPERION);
        Card arachne = b[0], pandora = b[1], flashbang = b[2], shotgun = b[3], medpack = b[4], hyperion = b[5], militia = InHand(CardID.SWAMP_MILITIA);
        Deploy(hyperion, 0); Deploy(militia, 1); Deploy(arachne, 0); Deploy(pandora, 0); Deploy(flashbang, 1); Deploy(shotgun, 1);
        Play.Do("wait 1");
        // Arachne (ArachneDamagePrevention): 2 damage prevented on the Militia, which then moves to another slot.
        Use(arachne); Click(militia); Play.Do("click " + Slot(2), "wait 0.3");
        Assert.Equal((2, Div.lane.nortecSlots[2]), (militia.DmgPrevention, militia.container));
        Done();
        // The Shocker's reveal burns the Hyperion's two items for 2 damage: the Field Hospital's shield (RevealDamagePrevention),
        // played on the reveal, prevents it and strikes the Shocker (1 HP) back, killing it.
        Card shocker = AtReveal(CardID.SHOCKER);
        DivAbility(2); Click(hyperion);
        Until(() => pandora.isBurned);
        Assert.Equal((0, true), (hyperion.damage, shocker.IsDead));
        // Flashbang Armor (FlashbangArmor) cancels the Smoker's reveal; its wearer takes 2.
        Card smoker = AtReveal(CardID.SMOKER);
        Use(flashbang); Click(smoker);
        Assert.Equal((true, 2), (smoker.revealCanceled, militia.damage));
        // A Med Pack played from the hand on the undamaged Hyperion: the Field Hospital heals 1 from a troop (OnTraitPlayedHeal).
        Until(() => Reaction);
        Cast(medpack, hyperion);
        Until(() => GameController.targetingAbility && GameController.targetingAbility.CanTarget(militia));
        Click(militia);
        Assert.Equal(1, militia.damage);
        // The Field Hospital's lane heal (LaneHealing) on the Hyperion heals the Militia in its lane too.
        DivAbility(0); Click(hyperion);
        Assert.Equal(0, militia.damage);
        // The Plasma Arc Shotgun (PlasmaShotgun) cancels the Scrapper's reveal and is discarded.
        Card scrapper = AtReveal(CardID.SCRAPPER);
        Use(shotgun); Click(scrapper);
        Assert.Equal((true, true), (scrapper.revealCanceled, shotgun.IsInTrash));
        NoFaults();
    }

    [Fact]
    public void EnemiesHitBackAndShrugOffWhileTheTroopSurvives()
    {
        StartGame("MED BAY", 1, 1, new[] { CardID.LONE_SURVIVOR, CardID.BLOWBACK_PULSAR_SHIELD, CardID.PANDORA, CardID.SAVIOR_ARMOR },
            new[] { CardID.CORPSE_HOUND, CardID.MIRE_QUEEN, CardID.BOG_HORROR });
        List<Card> b = BuyAndDeploy(CardID.LONE_SURVIVOR, CardID.BLOWBACK_PULSAR_SHIELD, CardID.PANDORA, CardID.SAVIOR_ARMOR, CardID.RANGER);
        Card ls = b[0], blowback = b[1], pandora = b[2], savior = b[3], ranger = b[4];
        Deploy(ls, 0); Deploy(ranger, 1); Deploy(pandora, 0); Deploy(savior, 0);
        Cast(blowback, ls);
        Done();
        // The Corpse Hound's reveal would deal 1 to the Lone Survivor (LoneSurvivorAbility): cancelled, and the hound takes 2.
        Card hound = AtReveal(CardID.CORPSE_HOUND);
        Play.Do("key Space", "wait 0.5");
        Assert.Equal((0, true), (ls.damage, hound.IsDead));
        // The Mire Queen (DamageShield) hit by the Survivor deals 2 back on top of her 7; the Blowback Pulsar Shield
        // (BlowbackPulsarShieldAbility) on the lane deals 1 to her for each of the two.
        Until(() => Reaction && Div.lane.hiveLane[0].id == CardID.MIRE_QUEEN && ls.damage > 0);
        Card queen = Div.lane.hiveLane[0];
        Assert.Equal((7 + 2, 5 + 1 + 1), (ls.damage, queen.damage));
        // Pandora (SelfHealing): the wearer heals half its HP (10: 5).
        Use(pandora);
        Assert.Equal(4, ls.damage);
        // Savior Armor (SaviorArmorBuff): killed by the Queen's next hits, the Survivor lives on until it next fights.
        Until(() => queen.IsDead);
        Assert.True(ls.damage >= ls.hp && ls.IsAlive);
        // The Bog Horror (DamageReductionAbility) takes exactly 1 from the Survivor's hit of 5.
        Until(() => Div.lane.hiveLane[0].id == CardID.BOG_HORROR && Div.lane.hiveLane[0].damage > 0);
        Assert.Equal((1, false), (Div.lane.hiveLane[0].damage, ls.IsAlive));   // and the Savior Armor's respite is over
        NoFaults();
    }

    [Fact]
    public void TroopsShieldAndReturnWhileEnemiesDieAndHeal()
    {
        StartGame("MED BAY", 1, 1, new[] { CardID.LAZARUS, CardID.DEFENDER, CardID.GRIM_REAPER }, new[] { CardID.SPORE_POD, CardID.SLIME_TITAN, CardID.REGENERATOR });
        List<Card> b = BuyAndDeploy(CardID.LAZARUS, CardID.DEFENDER, CardID.GRIM_REAPER, CardID.RANGER);
        Card lazarus = b[0], defender = b[1], reaper = b[2], ranger = b[3], militia = InHand(CardID.MILITIA);
        Deploy(militia, 0); Deploy(reaper, 1); Deploy(ranger, 2); Deploy(defender, 3);
        Cast(lazarus, ranger);
        Done();
        Until(() => Div.lane.hiveLane.Count >= 3);
        Card pod = Div.lane.hiveLane[0], titan = Div.lane.hiveLane[1], regenerator = Div.lane.hiveLane[2];
        // The Spore Pod (DieOnDamage) dies from the Militia's hit of 1.
        Until(() => militia.IsInTrash);
        Assert.Equal((1, pod.hp), (militia.power, pod.damage));
        // The troops advance: the Grim Reaper's 1 damage reveals the Regenerator, then hits the Slime Titan.
        int reaped = 0;
        for (int i = 0; i < 12; i++, Play.Do("wait 0.3"))
            if (GameController.targetingAbility is GrimReaperAbility) Click(reaped++ == 0 ? regenerator : titan);
        Assert.Equal((3, 1, true, 2), (reaped, regenerator.damage, regenerator.revealed, titan.damage));
        // The Slime Titan (TriggeredHeal), hit for 3 by the Grim Reaper, heals 2 when the Reaper dies.
        Until(() => reaper.IsInTrash);
        Assert.Equal(2 + 3 - 2, titan.damage);
        // The Defender (DefenderAbility) takes 3 of the Titan's next hit (4) on the Ranger.
        Until(() => Reaction && Div.lane.nortecSlots[0][0] == ranger);
        Use(defender); Click(ranger);
        Until(() => ranger.damage > 0);
        Assert.Equal((1, 3), (ranger.damage, defender.damage));
        // Lazarus (LazarusBuff, then HealOnAdvanceBuff): killed by the Titan, the Ranger returns with 1 HP in the last slot and
        // heals 1 when it advances.
        Until(() => titan.IsDead || titan.isBurned);
        Assert.Equal((0, Div.lane.nortecSlots[2], true), (ranger.damage, ranger.container, lazarus.IsInTrash));
        // The revealed Regenerator (HealOnAdvanceAbility) heals 2 when it advances past the dead Titan.
        Until(() => Div.lane.hiveLane[0] == regenerator && Game.combatPhase == CombatPhase.REACTION);
        Assert.Equal(0, regenerator.damage);
        NoFaults();
    }

    [Fact]
    public void AMindShieldBorrowsTheHivesTopCard()
    {
        // The Bog Horror (5/6) is left on top of the Hive's deck once the round's three enemies are dealt.
        StartGame("MED BAY", 1, 1, new[] { CardID.MIND_SHIELD }, new[] { CardID.SLIME_TITAN, CardID.REGENERATOR, CardID.REGENERATOR, CardID.BOG_HORROR });
        List<Card> b = BuyAndDeploy(CardID.MIND_SHIELD, CardID.HUNTER_KILLER);
        Card shield = b[0], hk = b[1];
        Deploy(hk, 0); Deploy(shield, 0);
        Done();
        // Mind Shield (MindControlAbility): the Titan's hit of 4 on the Hunter Killer is cut by half the Bog Horror's HP (3);
        // then the Bog Horror is hurled at the Titan for half its power (3).
        Until(() => Reaction);
        Card titan = Div.lane.hiveLane[0];
        Use(shield); Click(hk);
        Until(() => GameController.targetingAbility == shield.activeAbility && titan.damage > 0);
        Click(titan);
        Assert.Equal((4 - 3, 5 + 3), (hk.damage, titan.damage));
        NoFaults();
    }
}
