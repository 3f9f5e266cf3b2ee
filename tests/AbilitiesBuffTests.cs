// Buff abilities (issue 15), each reached through its card in a solo game set up by the debug scene.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Host;
using Xunit;
using static AbilityTests;

public class AbilitiesBuffTests
{
    /// <summary>AbilityTests.StartGame with a weather drawn for the game (the debug scene's weather).</summary>
    static void StartIn(Weather weather, string division, int round, CardID[] items, CardID[] enemies, params ExpansionID[] expansions)
    {
        AbilityTests.Open(division, round, 1, items, enemies, new CardID[0], weather, expansions);
        AbilityTests.Started();
    }

    /// <summary>Steps through combat (Space when it waits, the first troop when an ability asks for one, NO to a question) until the condition holds.</summary>
    static void Until(Func<bool> done, bool target = true, float seconds = 40)
    {
        for (float t = 0; !done(); t += 0.1f)
        {
            Assert.True(t < seconds, "timed out in " + Game.currentPhase + " " + Game.combatPhase);
            if (target && SoloGameTests.Target()) continue;
            if (GameController.optionalResolution) Play.Do("click " + ObjectPath.Of(InGameUI.instance.optionalPanel) + "/Answer0");   // NO (the Armory's item back to the hand)
            if (!Xenoshyft.Player.Ready && InGameUI.instance.doneButton.interactable) Play.Do("key Space");
            Play.Do("wait 0.1");
        }
    }

    /// <summary>Until this enemy stands revealed at the front in the reaction step.</summary>
    static void Faced(Card enemy) => Until(() => !enemy.container || enemy.IsInTrash || enemy == Div.lane.hiveLane[0] && enemy.revealed && Game.combatPhase == CombatPhase.REACTION);

    /// <summary>USE ABILITY of a card in play (zoomed), then clicks the targets it asks for.</summary>
    static void Use(Card c, params Card[] targets)
    {
        DoubleClick(c);
        Play.Do("click " + UI + "ActionButton", "wait 0.3");
        foreach (Card t in targets) Play.Do("click " + PathOf(t), "wait 0.5");
    }

    static void Cast(Card instant, Card target) => Play.Do("drag " + PathOf(instant) + " " + Table, "wait 0.2", "click " + PathOf(target), "wait 0.5");

    static void DivisionAbility(int i, params Card[] targets)
    {
        Play.Do("click " + UI + "ActiveDivisionPanel/ActiveDivisionIcon", "wait 0.5");
        Play.Do("click " + ObjectPath.Of(Div.view.transform.Find("Abilities/Ability" + i).gameObject), "wait 0.3");
        foreach (Card t in targets) Play.Do("click " + PathOf(t), "wait 0.5");
    }

    static Card Enemy(CardID id) => Div.lane.hiveLane.cards.First(c => c && c.id == id);

    [Fact]
    public void ArmorAndInstantsBuffTroopsAtNight()
    {
        StartIn(Weather.NIGHT, "ARMORY", 2, new[] { CardID.ATLAS_ARMOR, CardID.SWAMP_PLATE, CardID.ATN_CAMO_SKIN, CardID.ADRENALINE, CardID.STIMPACK },
            new[] { CardID.BLOODSEEKER, CardID.SWAMP_BEHEMOTH, CardID.SLIME_TITAN, CardID.BILE_SLUG }, ExpansionID.DREADMIRE);
        List<Card> b = BuyAndDeploy(CardID.ATLAS_ARMOR, CardID.SWAMP_PLATE, CardID.ATN_CAMO_SKIN, CardID.ADRENALINE, CardID.STIMPACK, CardID.MARSH_SCOUT, CardID.HYPERION, CardID.LONE_SURVIVOR);
        Card atlas = b[0], plate = b[1], camo = b[2], hyperion = b[6], survivor = b[7];
        Deploy(b[5], 0); Deploy(hyperion, 1); Deploy(survivor, 2);
        Deploy(plate, 0); Deploy(atlas, 1); Deploy(camo, 2);
        DivisionAbility(1);
        Assert.Equal((4, 4, 5 + 4), (atlas.hp, plate.hp, hyperion.hp));     // Armory, UniversalTraitBuff: every Armor card +1 HP
        Use(atlas);
        Assert.Equal((5 + 3, 2), (hyperion.power, hyperion.damage));        // Atlas Armor, AtlasArmorBuff: the wearer +3 power, 2 damage
        Use(camo);
        Assert.Equal(3 + 2, survivor.power);                                // ATN Camo Skin, CamoSkinBuff: +2 power at night
        Cast(b[3], survivor);
        Assert.Equal(10, survivor.power);                                   // Adrenaline, MultiplicativeBuff: power doubled
        Cast(b[4], hyperion);
        Assert.Equal((9, 1), (hyperion.power, hyperion.damage));            // Stimpack: heals 1, +1 power
        Done();
        Until(() => Div.lane.hiveLane.Count == 4, false);
        Card seeker = Enemy(CardID.BLOODSEEKER), behemoth = Enemy(CardID.SWAMP_BEHEMOTH), titan = Enemy(CardID.SLIME_TITAN), slug = Enemy(CardID.BILE_SLUG);
        Faced(seeker);
        Assert.Equal((4, 5), (seeker.power, seeker.hp));                    // Bloodseeker, BloodseekerBuff: +2/+2, the Hyperion is damaged
        Card scout = Div.lane.nortecSlots[0][0];                            // the Marsh Scout Sniper now
        Play.Do("click " + PathOf(seeker), "wait 0.5");
        Use(scout, camo);
        Assert.Equal((2 + 3, true), (scout.power, camo.isBurned));          // Marsh Scout, BurnAndBuff: the Camo Skin (cost 3) burned for +3
        Until(() => Game.combatPhase == CombatPhase.ADVANCEMENT || seeker.IsInTrash, false);
        Assert.True(scout.damage > 0);
        Assert.Equal(5 + 1, scout.power);                                   // Swamp Plate, EquipeeBuff: the wounded wearer +1 power
        Faced(behemoth);
        Assert.Equal(8 + 3, behemoth.power);                                // Swamp Behemoth, BuffPerTroopAbility: +1 per troop in its lane
        int slugPower = slug.power, slugHP = slug.hp;
        Faced(titan);
        Assert.Equal((slugPower + 1, slugHP + 1), (slug.power, slug.hp));   // Slime Titan, ContinuousBuff: the other Brood of its lane +1/+1
        NoFaults();
    }

    [Fact]
    public void GraftsTemplarAndTheHiveBuffs()
    {
        StartGame("GRAFTING CLINIC", 1, 0, new[] { CardID.NANOBOT, CardID.CHAINSAW, CardID.TEMPLAR, CardID.ATN_CAMO_SKIN, CardID.NANO_SURGE },
            new[] { CardID.HIVE_TYRANT, CardID.SWARMER, CardID.HAVOC }, ExpansionID.GRAFTING);
        List<Card> b = BuyAndDeploy(CardID.NANOBOT, CardID.CHAINSAW, CardID.TEMPLAR, CardID.ATN_CAMO_SKIN, CardID.NANO_SURGE, CardID.HUNTER_KILLER, CardID.RANGER);
        Card saw = b[1], templar = b[2], camo = b[3], hk = b[5], ranger = b[6];
        Deploy(hk, 0); Deploy(ranger, 1); Deploy(saw, 0); Deploy(templar, 0); Deploy(b[0], 1);
        Use(templar, camo);
        Assert.Same(hk, ((ItemCard)camo).equipee);                          // Templar, InstantEquipItemAbility: an armor from the hand equipped
        DivisionAbility(0, ranger);
        Play.Do("click " + ObjectPath.Of(InGameUI.instance.optionalPanel) + "/Answer0", "wait 0.5");
        Assert.Equal(3 + 2, ranger.power);                                  // Grafting Clinic, GraftingBuff: the grafted Ranger +2 power
        DivisionAbility(1, hk);
        Assert.Contains(hk.triggeredAbilities, a => a is BonusDamageAbility); // Grafting Clinic, AbilityInjectionBuff: the graft's +2 damage
        Cast(b[4], ranger);
        Assert.Equal((6, 3), (ranger.power, ranger.hp));                    // Nano Surge, NanoSurgeBuff: +1/+1 and its damage trigger
        Assert.Contains(ranger.triggeredAbilities, a => a is DmgOnTrigger);
        Done();
        Until(() => Div.lane.hiveLane.Count == 3, false);
        Card tyrant = Enemy(CardID.HIVE_TYRANT), swarmer = Enemy(CardID.SWARMER), havoc = Enemy(CardID.HAVOC);
        Faced(tyrant);
        Assert.Equal((2, 2, 2, 2), (swarmer.power, swarmer.hp, havoc.power, havoc.hp)); // Hive Tyrant, OtherEnemiesBuff: the others +1/+1
        Play.Do("click " + PathOf(tyrant), "wait 0.5");
        Use(saw);
        Assert.Equal(7 + 3, hk.power);                                      // Chainsaw, ChainsawAbility: +3 in its fight
        Until(() => Game.combatPhase == CombatPhase.FIGHT, false);
        Until(() => Game.combatPhase != CombatPhase.FIGHT, false);
        Assert.Equal(7 + 1 + 1, hk.power);                                  // the fight over: Templar (TemplarBuff, with a weapon) +1, Hunter Killer (HunterKillerBuff, the Tyrant died) +1
        Until(() => Div.lane.hiveLane[0] == swarmer, false);
        Assert.False(swarmer.revealed);
        var before = (havoc.power, havoc.hp);                               // the Tyrant's buff went with it
        Faced(swarmer);
        Assert.Equal((before.power + 1, before.hp + 1), (havoc.power, havoc.hp)); // Swarmer, BuffNextAbility: the enemy behind +1/+1 at its reveal
        Faced(havoc);
        Assert.Equal((3, 2), (havoc.power, havoc.hp));                      // Havoc, HavocAbility hands out a BuffAbility: every enemy of its lane +1 power
        NoFaults();
    }

    [Fact]
    public void PsychogenicsLazarusAndTheLaneFights()
    {
        StartGame("PSYCHOGENICS LAB", 1, 0, new[] { CardID.MIND_SHIELD, CardID.MARSH_CARBINE, CardID.LAZARUS, CardID.MKII_SPARK_JUMPER_ASSAULT_RIFLE },
            new[] { CardID.WITHERER, CardID.FLESH_TICK_SWARM, CardID.MIMIC }, ExpansionID.PSYCHOGENICS);
        List<Card> b = BuyAndDeploy(CardID.MIND_SHIELD, CardID.MARSH_CARBINE, CardID.LAZARUS, CardID.MKII_SPARK_JUMPER_ASSAULT_RIFLE, CardID.RANGER, CardID.BERSERKER, CardID.RANGER);
        Card shield = b[0], jumper = b[3], ranger = b[4], berserker = b[5], r2 = b[6];
        Assert.Equal(1 + 1, b[1].power);                                    // Marsh Carbine, BuffEquipAbility: +1 power a wave
        Deploy(ranger, 0); Deploy(berserker, 1); Deploy(r2, 2); Deploy(jumper, 0); Deploy(shield, 2);
        DivisionAbility(0, shield);
        Assert.Equal((Div.hand, 0 + 1), (shield.container, shield.power));  // Psychogenics Lab, PsychogenicsInstantBuff: back to the hand, +1 power
        Cast(b[2], berserker);
        Done();
        Until(() => Div.lane.hiveLane.Count == 3, false);
        Card wither = Enemy(CardID.WITHERER), tick = Enemy(CardID.FLESH_TICK_SWARM), mimic = Enemy(CardID.MIMIC);
        Faced(wither);
        Assert.Equal(1, ranger.hp - ranger.damage);                         // Witherer, TroopHPReductionAbility: the first troop left with 1 HP
        Play.Do("click " + PathOf(wither), "wait 0.5");
        Use(jumper);
        Assert.Equal(4 + 2, ranger.power);                                  // MkII Spark Jumper, SparkJumperBuff: +2 in its fight
        Faced(tick);
        Assert.Equal((2, 5), (tick.power, tick.hp));                        // Flesh Tick Swarm, FleshTickSwarmAbility: +1/+1, the Ranger died in its lane
        Assert.True(jumper.IsInTrash);
        Until(() => berserker.damage > 0, false);
        Until(() => berserker.power != 4 || !berserker.IsAlive, false);
        Assert.Equal(4 + 2, berserker.power);                               // Berserker, BerserkerAbility: +1 power a damage after the fight
        Faced(mimic);
        Assert.Equal(1 + 2, mimic.power);                                   // Mimic, MimicBuff: the first troop's power, that troop sent to the back
        Assert.Contains(r2, Div.lane.nortecSlots[3].cards);
        Assert.True(berserker.IsAlive && berserker.container is LaneSlot);  // Lazarus, LazarusBuff: the Berserker killed by the Tick came back
        Assert.Equal(berserker.hp - 2, berserker.damage);                   // with 1 HP, and healed 1 as it advanced
        NoFaults();
    }

    [Fact]
    public void ABlowbackPulsarShieldCastTwiceEndsWithTheRound()
    {
        // Round 1: the shield cast on the Hunter Killer's lane, taken back by the Reclaimer (hit) and cast again.
        StartGame("MED BAY", 1, 1, new[] { CardID.BLOWBACK_PULSAR_SHIELD, CardID.RECLAIMER },
            new[] { CardID.GATHERER, CardID.GATHERER, CardID.GATHERER, CardID.CORPSE_HOUND, CardID.GATHERER, CardID.GATHERER, CardID.GATHERER });
        List<Card> b = BuyAndDeploy(CardID.BLOWBACK_PULSAR_SHIELD, CardID.RECLAIMER, CardID.HUNTER_KILLER);
        Card shield = b[0], hk = b[2];
        Deploy(b[1], 0); Deploy(hk, 1);
        Cast(shield, hk);
        Done();
        Until(() => GameController.targetingAbility is ReclaimerAbility, false);
        Play.Do("click " + PathOf(Div.deck.trash.First(c => c.view.interactable)), "wait 0.5");   // the trash opens
        Play.Do("click " + PathOf(shield), "wait 0.5", "click " + PathOf(shield), "wait 0.5");
        Until(() => Game.combatPhase == CombatPhase.REACTION && Div.lane.nortecSlots[0][0] == hk && !Xenoshyft.Player.Ready, false);
        AbilitiesPreventionHealingTests.Cast(shield, hk);   // again if a click only ended the combat view
        Assert.True(shield.IsInTrash);
        // Round 2: the Corpse Hound's reveal hits the Hunter Killer (1) and takes no damage back, both shields over.
        Until(() => Game.currentPhase != GamePhase.COMBAT, false, 120);
        for (int i = 0; i < 10 && Game.currentPhase != GamePhase.COMBAT; i++) { Done(); Play.Do("wait 0.5"); }
        Card hound = Enemy(CardID.CORPSE_HOUND);
        int hurt = hk.damage;
        Until(() => hk.damage > hurt, false);
        Assert.Equal((0, hurt + 1), (hound.damage, hk.damage));
        NoFaults();
    }

    [Fact]
    public void TheBrigadierGeneralAndTheJuggernaut()
    {
        // Round 1: a Berserker (shielded by the Med Bay) fights and is swapped for its hero at the wrap-up.
        StartGame("MED BAY", 1, 1, new[] { CardID.DEMOLITION_CHARGE },
            new[] { CardID.GATHERER, CardID.REGENERATOR, CardID.GATHERER, CardID.GATHERER, CardID.GATHERER, CardID.JUGGERNAUT, CardID.GATHERER });
        Card berserker = BuyAndDeploy(CardID.BERSERKER)[0];
        Deploy(berserker, 0);
        DivisionAbility(0, berserker);
        Done();
        for (int i = 0; i < 600 && Game.currentPhase != GamePhase.WRAP_UP; i++) Play.Do(Xenoshyft.Player.Ready ? "wait 0.1" : "key Space", "wait 0.2");
        Play.Do("wait 0.2", "click " + PathOf(berserker), "wait 0.5");
        Card hero = Div.hand.cards.Single(c => c.id == CardID.BRIGADIER_GENERAL);
        Done();
        // Round 2: a Ranger, the Brigadier General and a Ranger; a Demolition Charge reveals the Juggernaut and kills the two enemies before it.
        List<Card> b = BuyAndDeploy(CardID.DEMOLITION_CHARGE, CardID.RANGER, CardID.RANGER);
        Card ranger = b[2], shot = null;
        Deploy(b[1], 0); Deploy(hero, 1); Deploy(ranger, 2);
        Done();
        Until(() => Div.lane.hiveLane.Count == 4, false);
        Card front = Div.lane.hiveLane[0], jug = Enemy(CardID.JUGGERNAUT);
        Faced(front);
        Play.Do("click " + PathOf(front), "wait 0.5");
        Cast(b[0], front);
        Until(() => Game.combatPhase == CombatPhase.REACTION && Div.lane.nortecSlots[0][0] == hero, false);
        Assert.Equal((4 + 2, 6 + 2), (jug.power, jug.hp));                  // Juggernaut, JuggernautBuffAbility: +1/+1 for each of its two advances
        for (int i = 0; i < 100 && ranger.power == 2; i++)
        {
            Ability aim = GameController.targetingAbility;
            if (aim is BrigadierGeneralAbility) Play.Do("click " + PathOf(shot = Div.lane.hiveLane.cards.Last(aim.CanTarget)), "wait 0.5");
            else if (!Xenoshyft.Player.Ready && InGameUI.instance.doneButton.interactable) Play.Do("key Space");
            Play.Do("wait 0.1");
        }
        Assert.Equal((3, 3), (ranger.power, ranger.hp));                    // Brigadier General, BrigadierGeneralAbility: she attacks, the other troops +1/+1
        Assert.Equal((CardID.GATHERER, true), (shot.id, shot.IsDead));      // and the enemy she aimed at, at the back of the lane, is killed by her shot
        NoFaults();
    }
}
