// Kill and resurrection abilities (issue 15) reached through their cards in solo games set up as the program sets them up.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Host;
using Xunit;
using static AbilityTests;
using static AbilitiesPreventionHealingTests;

public class AbilitiesKillResurrectionTests
{
    /// <summary>AbilityTests.Open, with a weather, answering what the draw phase asks for with the first dashboard
    /// card it can take (Elite Command shuffles an item from the dashboard into the deck).</summary>
    static void StartIn(string division, Weather weather, CardID[] items, CardID[] enemies, CardID[] trashed, params ExpansionID[] expansions)
    {
        AbilityTests.Open(division, 1, 1, items, enemies, trashed, weather, expansions);
        for (int i = 0; i < 40 && !(Game.currentPhase == GamePhase.ACQUIRE && InGameUI.instance && InGameUI.instance.canvas.enabled); i++)
        {
            Ability aim = GameController.targetingAbility;
            Card pick = aim ? Game.itemDecks.Select(k => k.TopCard).FirstOrDefault(c => c && aim.CanTarget(c)) : null;
            Play.Do(pick ? "click " + PathOf(pick) : "wait 0.5", "wait 0.5");
        }
        Assert.Equal(GamePhase.ACQUIRE, Game.currentPhase);
        Play.Do("wait 1");
    }

    static Card Enemy(CardID id) => Div.lane.hiveLane.cards.First(c => c.id == id);

    [Fact]
    public void EnemiesReturnGrowAndShrugOffWhileEquipmentRevivesAndKills()
    {
        StartGame("MED BAY", 1, 1, new[] { CardID.DEATHRIPPER_CLAWS, CardID.PHOENIX_CORE }, new[] { CardID.UNDYING, CardID.MARSH_FLAYER, CardID.LEECH });
        List<Card> b = BuyAndDeploy(CardID.DEATHRIPPER_CLAWS, CardID.PHOENIX_CORE, CardID.RANGER, CardID.RANGER);
        Card claws = b[0], phoenix = b[1], first = b[2], ranger = b[3];
        Deploy(first, 0); Deploy(ranger, 1); Deploy(claws, 1); Deploy(phoenix, 1);
        Done();
        Until(() => Div.lane.hiveLane.Count == 3);
        Card undying = Enemy(CardID.UNDYING), flayer = Enemy(CardID.MARSH_FLAYER), leech = Enemy(CardID.LEECH);
        // Undying (RessurectionAbility), killed by the first Ranger, returns with 1 HP at the back of its lane.
        Until(() => Div.lane.hiveLane[0] == flayer);
        Assert.Equal((undying, 0), (Div.lane.hiveLane.cards.Last(), undying.damage));
        // The Marsh Flayer (MarshFlayerAbility) takes no damage from the first hit of the round.
        Until(() => first.IsDead || first.IsInTrash);
        Assert.Equal(0, flayer.damage);
        // Deathripper Claws (DeathripperAbility), used while the wearer fights: its next attack kills the Marsh Flayer, and
        // the Ranger, killed by it, comes back with 1 HP through its Phoenix Core (EquipRessurectionAbility).
        Until(() => Reaction && Div.lane.nortecSlots[0][0] == ranger);
        Click(flayer);   // a click ends the combat view
        Use(claws);
        Until(() => Div.lane.hiveLane[0] == leech);
        Assert.True(flayer.IsInTrash || flayer.isBurned);
        Assert.Equal((true, ranger.hp - 1), (ranger.IsAlive, ranger.damage));
        // The Leech (LeechAbility) gets +0/+1 when it damages the Ranger.
        Until(() => ranger.IsDead || ranger.IsInTrash);
        Assert.Equal(4, leech.hp);
        NoFaults();
    }

    /// <summary>Answers the Grim Reaper's triggers with these enemies, one each.</summary>
    static void Reap(params Card[] enemies)
    {
        foreach (Card enemy in enemies)
        {
            Until(() => GameController.targetingAbility is GrimReaperAbility);
            Click(enemy);
        }
    }

    [Fact]
    public void EliteCommandKillsAndInstantsCancelDestroyAndStrike()
    {
        StartIn("ELITE COMMAND", Weather.NONE, new[] { CardID.GRIM_REAPER, CardID.HADES_GAZE, CardID.DOOMSDAY_VOID_MINE, CardID.STASIS_BOMB },
            new[] { CardID.DEVOURER, CardID.VENOM_SPITTER, CardID.PUPPETEER }, new CardID[0], ExpansionID.NORTEC_ELITE);
        List<Card> b = BuyAndDeploy(CardID.GRIM_REAPER, CardID.HADES_GAZE, CardID.DOOMSDAY_VOID_MINE, CardID.STASIS_BOMB, CardID.RANGER);
        Card reaper = b[0], gaze = b[1], doomsday = b[2], stasis = b[3], ranger = b[4], militia = InHand(CardID.MILITIA);
        Deploy(ranger, 0); Deploy(reaper, 1); Deploy(militia, 2); Deploy(gaze, 2);
        Done();
        // A Stasis Bomb (StasisBombAbility) on the Devourer: its reveal is cancelled and it goes to the back of the lane.
        Card devourer = AtReveal(CardID.DEVOURER), spitter = Enemy(CardID.VENOM_SPITTER), puppeteer = Enemy(CardID.PUPPETEER);
        Until(() => Reaction);
        Cast(stasis, devourer);
        Assert.Equal((true, devourer), (devourer.revealCanceled, Div.lane.hiveLane.cards.Last()));
        // The Venom Spitter (KillOnDamageAbility) kills the Ranger that survived its hit of 1, before the Puppeteer fights.
        Until(() => ranger.IsDead || ranger.IsInTrash);
        Assert.Equal((1, ranger.hp, 0), (spitter.power, ranger.damage, puppeteer.combatsThisRound));
        // The Grim Reaper (GrimReaperAbility) and the Militia leave their slots: 1 damage to an enemy of the lane for each.
        Reap(devourer, puppeteer);
        Assert.Equal((1, 1), (devourer.damage, puppeteer.damage));
        // Hades Gaze (HadesGazeAbility) on the Militia in the second slot: 2 damage to the Devourer.
        Until(() => Reaction && Div.lane.hiveLane[0] == puppeteer);
        Use(gaze); Click(devourer);
        Assert.Equal(3, devourer.damage);
        // A Doomsday Void Mine (DoomsdayVoidMineAbility) destroys the Puppeteer and the first troop of the lane.
        Cast(doomsday, puppeteer);
        Assert.Equal((true, true), (puppeteer.IsDead, reaper.IsDead));
        // Elite Command (CommandKill) kills the Devourer; the base takes 4.
        Until(() => Reaction && Div.lane.hiveLane[0] == devourer);
        int hp = Game.baseHP;
        DivAbility(0); Click(devourer);
        Assert.Equal((true, hp - 4), (devourer.isBurned, Game.baseHP));
        NoFaults();
    }

    [Fact]
    public void RevealsBurnAndGrowWhileTheNightAndTheHospitalAnswer()
    {
        StartIn("FIELD HOSPITAL", Weather.NIGHT, new[] { CardID.HADES_FURY, CardID.VOID_MINE },
            new[] { CardID.EATER_OF_HOPE, CardID.DEATH_HARVESTER, CardID.GRAVE_TITAN_TARANTULA }, new[] { CardID.RANGER }, ExpansionID.DREADMIRE);
        List<Card> b = BuyAndDeploy(CardID.HADES_FURY, CardID.VOID_MINE, CardID.HYPERION);
        Card fury = b[0], mine = b[1], hyperion = b[2];
        List<Card> militia = Div.hand.cards.Where(c => c.id == CardID.SWAMP_MILITIA).ToList();
        Deploy(hyperion, 0); Deploy(mine, 0); Deploy(militia[0], 1); Deploy(militia[1], 2);
        Done();
        // The Eater of Hope's reveal (EaterOfHopeAbility) burns the troop chosen in its lane.
        Card eater = AtReveal(CardID.EATER_OF_HOPE);
        Play.Do("key Space", "wait 0.5");
        Assert.IsType<EaterOfHopeAbility>(GameController.targetingAbility);
        Click(militia[1]);
        Assert.True(militia[1].isBurned);
        // The Field Hospital's revive (ReviveBuff) on the Hyperion. The Eater's first hit (4) sets off the Void Mine behind it
        // (VoidMineAbility): 4 more to the Hyperion and to the Eater (hit for 5), which both die; the Hyperion returns with 1 HP
        // (in the last slot, then it advances).
        Until(() => Reaction);
        DivAbility(1); Click(hyperion);
        Until(() => Div.lane.hiveLane[0].id == CardID.DEATH_HARVESTER);
        Assert.Equal((true, hyperion.hp - 1, true), (hyperion.container is LaneSlot, hyperion.damage, eater.isBurned));
        Assert.True(mine.IsInTrash && Runtime.LogLines.Any(l => l.Contains("Ability resolving: VOID_MINE_T0")));
        // The Death Harvester's reveal (DeathHarvesterAbility) burns the first Swamp Militia and gets +1/+1 (its cost).
        Card harvester = AtReveal(CardID.DEATH_HARVESTER);
        Play.Do("key Space", "wait 0.5");
        Assert.Equal((true, 5, 4), (militia[0].isBurned, harvester.power, harvester.hp));
        // Hades Fury (HadesFuryAbility), at night: 4 damage to the Harvester, then discarded.
        Until(() => Reaction);
        Cast(fury, harvester);
        Assert.Equal((4, true), (harvester.damage, fury.IsInTrash));
        // The Grave Titan's reveal (GraveTitanTarantulaAbility) burns the Ranger from the discard pile and gets +2/+2.
        Card titan = AtReveal(CardID.GRAVE_TITAN_TARANTULA);
        Play.Do("key Space", "wait 0.5");
        Assert.Equal((5, 11, false), (titan.power, titan.hp, Div.deck.trash.Any(c => c.id == CardID.RANGER)));
        NoFaults();
    }

    [Fact]
    public void KilledTroopsJoinTheHive()
    {
        StartGame("MED BAY", 1, 1, new CardID[0], new[] { CardID.NEUROSTING, CardID.PUPPETEER, CardID.DEVOURER });
        List<Card> b = BuyAndDeploy(CardID.RANGER, CardID.HUNTER_KILLER);
        Card ranger = b[0], hk = b[1];
        List<Card> militia = Div.hand.cards.Where(c => c.id == CardID.MILITIA).ToList();
        Deploy(militia[0], 0); Deploy(militia[1], 1); Deploy(ranger, 2); Deploy(hk, 3);
        Done();
        Until(() => Div.lane.hiveLane.Count == 3);
        Card neuro = Enemy(CardID.NEUROSTING), puppeteer = Enemy(CardID.PUPPETEER), devourer = Enemy(CardID.DEVOURER);
        // The Neurosting (NeurostingAbility), revealed, kills both Militia: each joins the Hive in its lane.
        Until(() => Div.lane.hiveLane[0] == puppeteer);
        Assert.Equal(militia, Div.lane.hiveLane.cards.Skip(2));
        // The Puppeteer (PossessionAbility) kills the Ranger, which rises in the Hive with +1/+1.
        Until(() => Div.lane.hiveLane[0] == devourer);
        Assert.Equal((ranger, 3, 3), (Div.lane.hiveLane.cards.Last(), ranger.power, ranger.hp));
        // The Devourer (KillAbility), of power 2, kills the Hunter Killer (5 HP) it attacks.
        Until(() => hk.IsDead || hk.IsInTrash);
        Assert.Equal((5, 2), (hk.damage, devourer.power));
        NoFaults();
    }

    [Fact]
    public void LazarusCastAgainLeavesTheTroopItRevivesAlone()
    {
        StartGame("MED BAY", 1, 1, new[] { CardID.LAZARUS, CardID.RECLAIMER }, new[] { CardID.GATHERER, CardID.GATHERER, CardID.GATHERER });
        List<Card> b = BuyAndDeploy(CardID.LAZARUS, CardID.RECLAIMER, CardID.RANGER, CardID.RANGER);
        Card lazarus = b[0], first = b[2], second = b[3];
        Deploy(b[1], 0); Deploy(first, 1); Deploy(second, 2);
        Cast(lazarus, first);
        Done();
        // The Reclaimer, hit, takes the Lazarus back from the discard pile; cast again on the second Ranger, it leaves the
        // first one (unhurt, its buff waiting) as it was.
        Until(() => GameController.targetingAbility is ReclaimerAbility);
        Play.Do("click " + PathOf(Div.deck.trash.First(c => c.view.interactable)), "wait 0.5");   // the trash opens
        Click(lazarus); Click(lazarus);
        Until(() => Reaction);
        Assert.Equal((Div.hand, 0), (lazarus.container, first.damage));
        Cast(lazarus, second);
        Assert.Equal((true, 0), (lazarus.IsInTrash, first.damage));
        // Killed in its fights, the first Ranger still comes back with its own buff.
        Until(() => Game.currentPhase != GamePhase.COMBAT);
        Assert.True(first.IsAlive && first.container is LaneSlot);
        NoFaults();
    }

    [Fact]
    public void BroodHitsSpreadAndSlow()
    {
        StartGame("MED BAY", 1, 1, new[] { CardID.FRAG_GRENADE, CardID.SWAMP_PLATE }, new[] { CardID.MEDUSA, CardID.SWAMP_GORGON, CardID.REGENERATOR });
        List<Card> b = BuyAndDeploy(CardID.FRAG_GRENADE, CardID.SWAMP_PLATE, CardID.RANGER, CardID.RANGER);
        Card grenade = b[0], plate = b[1], first = b[2], ranger = b[3];
        Deploy(first, 0); Deploy(ranger, 1); Deploy(plate, 1);
        Done();
        // A Frag Grenade hits Medusa (MedusaAbility): she loses 1 armor, and the Ranger's next hit also deals 1 to the
        // Swamp Gorgon behind her.
        Until(() => Reaction);
        Card medusa = Div.lane.hiveLane[0], gorgon = Enemy(CardID.SWAMP_GORGON);
        Cast(grenade, medusa);
        Assert.Equal((3, -1), (medusa.damage, medusa.armorValue));
        Until(() => Div.lane.hiveLane[0] == gorgon);
        Assert.Equal(1, gorgon.damage);
        // The Swamp Gorgon (SwampGorgonAbility) hits the plated Ranger, which strikes last in its next attack.
        Until(() => Reaction && ranger.damage > 0);
        Assert.True(ranger.IsAlive && ranger.slowStriker);
        NoFaults();
    }
}
