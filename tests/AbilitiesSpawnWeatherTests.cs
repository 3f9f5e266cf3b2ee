// Spawn and weather abilities: enemies that bring others into their lane (or their division's draw), reached in real
// solo games from the debug scene, with the hive deck seeded and combat stepped with Space.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Host;
using Xunit;
using static AbilityTests;

public class AbilitiesSpawnWeatherTests
{
    static void Fight(Func<bool> until) => SoloGameTests.Fight(until, 60);

    internal static bool Revealed(CardID id) => Game.combatPhase == CombatPhase.REACTION && Div.lane.hiveLane[0] && Div.lane.hiveLane[0].id == id && Div.lane.hiveLane[0].revealed;

    [Fact]
    public void RevealsHitTheBaseAndSpawnAndTheReclaimerTakesBackACard()
    {
        StartGame("RECON COMMAND", 1, 1, new[] { CardID.RECLAIMER }, new[] { CardID.PLAGUE_FLY, CardID.MOSQUITO, CardID.SPORE_POD, CardID.SCRAPPER });
        // Recon Command's Militia Spawn (ROUND_STARTED): a fifth Militia.
        Assert.Equal(5, Div.hand.cards.Concat(Div.deck.cards).Count(c => c.id == CardID.MILITIA));
        Card reclaimer = BuyAndDeploy(CardID.RECLAIMER)[0];
        var militia = Div.hand.cards.Where(c => c.id == CardID.MILITIA).Take(3).ToList();
        for (int i = 0; i < 3; i++) Deploy(militia[i], i);
        Deploy(reclaimer, 3);
        Done();
        // Plague Fly's reveal: the base takes 1 x (1 + the three troops).
        Fight(() => Revealed(CardID.PLAGUE_FLY));
        Assert.Equal(15 - 4, Game.baseHP);
        // Mosquito's reveal shrouds it.
        Fight(() => Revealed(CardID.MOSQUITO));
        Assert.True(Div.lane.hiveLane[0].shroud);
        // Spore Pod's reveal: the next hive card (the Scrapper) joins its lane.
        Fight(() => Revealed(CardID.SPORE_POD));
        Assert.Equal(new[] { CardID.SPORE_POD, CardID.SCRAPPER }, Div.lane.hiveLane.cards.Select(c => c.id));
        // The Reclaimer, hit, asks for a troop of the discard pile: the trash opens, a Militia is chosen and goes to the hand.
        Fight(() => GameController.targetingAbility is ReclaimerAbility);
        Card back = Div.deck.trash.First(c => c.id == CardID.MILITIA);
        Play.Do("click " + PathOf(Div.deck.trash.First(c => c.view.interactable)), "wait 0.5");   // the trash opens
        Play.Do("click " + PathOf(back), "wait 0.5");
        Play.Do("click " + PathOf(back), "wait 0.5");
        Assert.Same(Div.hand, back.container);
        // The Scrapper's second trigger (a plain TriggeredAbility with the lane FX) plays on its reveal.
        Fight(() => Revealed(CardID.SCRAPPER));
        Assert.Equal(1, Div.lane.hiveLane[0].triggeredAbilities[1].usesThisGame);
        NoFaults();
    }

    [Fact]
    public void AKillAnOverrunAndASurvivingAttackBringEnemiesOrDebuffs()
    {
        StartGame("RECON COMMAND", 1, 1, new CardID[0], new[] { CardID.OVERSEER, CardID.DRONE, CardID.SWARM_CALLER });
        Done();
        Card militia = InHand(CardID.MILITIA);
        Deploy(militia, 0);
        Done();
        // Overseer kills the Militia: it is burned and a revealed Gatherer joins the lane.
        Fight(() => Div.lane.hiveLane.Count == 4);
        Assert.True(militia.isBurned);
        Assert.True(Div.lane.hiveLane[3].id == CardID.GATHERER && Div.lane.hiveLane[3].revealed);
        // Drone overruns the base: its division draws one card fewer next round.
        Fight(() => Div.lane.hiveLane[0].id == CardID.SWARM_CALLER);
        Assert.Equal(1, Div.DrawDebuff);
        // Swarm Caller overruns: two wave 3 enemies join its lane and it leaves.
        Card caller = Div.lane.hiveLane[0];
        Fight(() => caller.container != Div.lane.hiveLane);
        Assert.Equal(3, Div.lane.hiveLane.Count);
        Assert.All(Div.lane.hiveLane.cards.Skip(1), c => Assert.Equal(3, c.wave));
        NoFaults();
    }

    [Fact]
    public void ATunnelAndTheBroodMotherBringWaveTwoEnemies()
    {
        StartGame("RECON COMMAND", 4, 1, new CardID[0], new[] { CardID.TUNNEL_WORM, CardID.BROOD_MOTHER, CardID.LURKER, CardID.MOSS_RAMPAGER, CardID.SPORE_LAUNCHER });
        var b = BuyAndDeploy(CardID.RANGER, CardID.RANGER);
        Deploy(b[0], 0); Deploy(b[1], 1); Deploy(InHand(CardID.MILITIA), 2);
        Done();
        // Tunnel Worm, before its reveal: the top of the wave 2 deck (Moss Rampager) tunnels into the lane.
        Fight(() => Revealed(CardID.TUNNEL_WORM));
        Assert.Equal(CardID.MOSS_RAMPAGER, Div.lane.hiveLane.cards.Last().id);
        // Brood Mother, revealed, kills a Ranger: the next wave 2 card (Spore Launcher) joins her lane.
        Fight(() => Revealed(CardID.BROOD_MOTHER));
        Fight(() => b[1].IsInTrash);
        Play.Do("wait 0.5");
        Assert.Equal(CardID.SPORE_LAUNCHER, Div.lane.hiveLane.cards.Last().id);
        NoFaults();
    }

    [Fact]
    public void RevealsDamageTheTroopsOfTheirLane()
    {
        StartGame("RECON COMMAND", 4, 1, new[] { CardID.DEFENDER, CardID.HYPERION }, new[] { CardID.MOSS_RAMPAGER, CardID.SPORE_LAUNCHER, CardID.RAMPAGER_GARGANT });
        var b = BuyAndDeploy(CardID.HYPERION, CardID.DEFENDER, CardID.DEFENDER, CardID.DEFENDER);
        for (int i = 0; i < 4; i++) Deploy(b[i], i);
        Done();
        // Moss Rampager's reveal: its power (3) to every troop of the lane.
        Fight(() => Revealed(CardID.MOSS_RAMPAGER));
        Assert.All(b, c => Assert.Equal(3, c.damage));
        // Spore Launcher's reveal: 3 damage to each of the two back troops (the three Defenders, moved up, at 3 damage).
        Fight(() => Revealed(CardID.SPORE_LAUNCHER));
        Assert.Equal(new[] { true, false, false }, b.Skip(1).Select(c => c.IsAlive));
        NoFaults();
    }

    [Fact]
    public void RampagerGargantHitsTheFirstTroopAndInAMonsoonTheKrakenStays()
    {
        StartGame("RECON COMMAND", 4, 1, new CardID[0], new[] { CardID.RAMPAGER_GARGANT, CardID.MARSH_KRAKEN, CardID.GATHERER });
        XenoDebugger.instance.debugWeather = Weather.MONSOON;   // the debug scene's weather
        Card ranger = BuyAndDeploy(CardID.RANGER)[0];
        Deploy(ranger, 0);
        Done();
        // Rampager Gargant's reveal: 3 damage to the first troop (not its combat damage).
        Fight(() => Revealed(CardID.RAMPAGER_GARGANT));
        Assert.Equal((false, 0), (ranger.IsAlive, Div.lane.hiveLane[0].damage));
        // Marsh Kraken's reveal in a monsoon (MarshKrakenShiftAbility): it does not shift to the back.
        Fight(() => Revealed(CardID.MARSH_KRAKEN));
        Assert.Equal(new[] { CardID.MARSH_KRAKEN, CardID.GATHERER }, Div.lane.hiveLane.cards.Select(c => c.id));
        NoFaults();
    }
}
