// Achievements (J10, J15): progress from game events in a solo game and the award through analytics (the
// games service has no user), none in the tutorial, the Extras screen without a user, and the tester panel.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Host;
using UnityEngine.UI;
using Xunit;

public class AchievementTests
{
    const string Dialog = "MenuCanvas/ConfirmDialog(Clone)/";

    static void MainMenu()
    {
        typeof(ExpansionManager).GetField("initialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        Play.Start("AppController");
        Play.Do("click " + Dialog + "Button1", "wait 1");   // analytics: yes
    }

    static void Until(Func<bool> done, float seconds)
    {
        for (float t = 0; !done() && t < seconds; t += 0.1f) Play.Do("wait 0.1");
        Assert.True(done());
    }

    static Achievement Ach(string title) => UnityEngine.Object.FindObjectOfType<AchievementManager>().achievements.Single(a => a.name == title);
    static bool Awarded(int id) => Runtime.LogLines.Any(l => l.StartsWith("[AnalyticsManager] ACHIEVEMENT_UNLOCK Event {\"achievement_id\":\"" + id + "\""));

    static Division Div => Division.activeDivision;

    /// <summary>Done (Space) through combat, answering what asks for a troop, until it is over.</summary>
    static void Fight()
    {
        Until(() => Game.currentPhase == GamePhase.COMBAT, 5);
        for (int guard = 0; guard < 600 && Game.currentPhase == GamePhase.COMBAT; guard++)
            if (!SoloGameTests.Target()) Play.Do(Xenoshyft.Player.Ready ? "wait 0.1" : "key Space", "wait 0.2");
    }

    /// <summary>Done, answering an offered hero swap first.</summary>
    static void Done()
    {
        GamePhase phase = Game.currentPhase;
        for (int i = 0; i < 3 && Game.currentPhase == phase; i++)
            if (!SoloGameTests.Target()) AbilityTests.Done();
    }

    static void Throw(ItemCard instant, Card enemy)
    {
        Play.Do("drag " + AbilityTests.PathOf(instant) + " WeatherEffects/Table", "wait 0.2", "click " + AbilityTests.PathOf(enemy), "wait 0.5");
    }

    [Fact]
    public void AHeroSwappedInAndDeployedWithThreePiecesOfEquipmentAndThreeInstantsInARoundAward()
    {
        // Round 1 (the debug scene makes buying free): a Berserker, shielded by the Med Bay's ability, holds the lane; at the
        // wrap-up its hero is offered in its place, and the swap puts the Brigadier General in the hand.
        CardID[] items = { CardID.MKIII_PLASMA_ARC_SHOTGUN, CardID.ATN_CAMO_SKIN, CardID.NANOBOT, CardID.FRAG_GRENADE, CardID.INFERNO_GRENADE };
        AbilityTests.StartGame("MED BAY", 1, 1, items, new[] { CardID.GATHERER, CardID.REGENERATOR, CardID.GATHERER, CardID.GRAVE_TITAN_TARANTULA });
        Assert.Equal(9, UnityEngine.Object.FindObjectOfType<AchievementManager>().transform.childCount);
        Card berserker = AbilityTests.BuyAndDeploy(CardID.BERSERKER)[0];
        AbilityTests.Deploy(berserker, 0);
        Play.Do("wait 0.6", "click GameController/InGameUI/ActiveDivisionPanel/ActiveDivisionIcon", "wait 0.5");   // zoomed, it moves
        Play.Do("click " + ObjectPath.Of(Div.view.gameObject) + "/Abilities/Ability0", "wait 0.1", "click " + AbilityTests.PathOf(berserker), "wait 0.5");
        Assert.Equal(2, berserker.DmgPrevention);
        AbilityTests.Done();
        Fight();
        Play.Do("wait 0.2");
        Assert.IsType<HeroicTroopSwap>(GameController.targetingAbility);
        Play.Do("click " + AbilityTests.PathOf(berserker), "wait 0.5");
        Card hero = Div.hand.cards.Single(c => c.id == CardID.BRIGADIER_GENERAL);
        AbilityTests.Done();

        // Round 2: the hero deployed, then three pieces of equipment on it.
        List<Card> bought = AbilityTests.BuyAndDeploy(items.Append(CardID.FRAG_GRENADE).ToArray());
        Assert.False(Awarded(1));
        AbilityTests.Deploy(hero, 0);
        Assert.True(Awarded(1));
        foreach (Card piece in bought.Take(3))
        {
            Assert.False(Awarded(2));
            AbilityTests.Deploy(piece, 0);
        }
        Assert.Equal(3, ((Troop)hero).equipment.Count);
        Assert.True(Awarded(2));

        // In the reaction step, three instants thrown at the enemy in front (a Grave Titan, which takes them all).
        AbilityTests.Done();
        for (int i = 0; i < 60 && !(Game.combatPhase == CombatPhase.REACTION && !Xenoshyft.Player.Ready); i++)
            Play.Do(Xenoshyft.Player.Ready ? "wait 0.2" : "key Space", "wait 0.2");
        Play.Do("click " + AbilityTests.PathOf(Div.lane.hiveLane[0]), "wait 0.5");   // a click ends the combat view
        foreach (ItemCard instant in bought.Skip(3))
        {
            Assert.False(Awarded(3));
            Throw(instant, Div.lane.hiveLane[0]);
        }
        Assert.True(Awarded(3));
    }

    [Fact]
    public void AWinOnNormalWithoutBaseDamageAwardsTheCleanRoundAndGameTheDifficultyAndTheDivision()
    {
        // The last round (the debug scene's), the lane held by four Hunter Killers bought for free.
        AbilityTests.StartGame("MED BAY", 9, 1, new CardID[0], new[] { CardID.PUPPETEER, CardID.WITHERER, CardID.FLESH_TICK_SWARM });
        List<Card> troops = AbilityTests.BuyAndDeploy(Enumerable.Repeat(CardID.HUNTER_KILLER, 4).ToArray());
        for (int i = 0; i < 4; i++) AbilityTests.Deploy(troops[i], i);
        Done();
        Fight();
        Done();
        Assert.Equal((GamePhase.GAME_OVER, 15), (Game.currentPhase, Game.baseHP));
        Assert.True(Awarded(4) && Awarded(5));   // a round and a game without base damage
        Assert.True(Awarded(6) && Awarded(7) && Awarded(8));   // normal or harder, the Med Bay, one player
        Assert.Contains(Runtime.LogLines, l => l.StartsWith("Amplitude: ACHIEVEMENT_UNLOCK") && l.Contains("\"achievement_id\":\"7\""));
        Assert.Equal(1, Ach("Ten Victories").progressCount);   // counted and kept, not yet awarded
        Assert.False(Awarded(9));
    }

    [Fact]
    public void AWinOnEasyWithBaseDamageEarnsNeitherVeteranNorACleanRoundOrGame()
    {
        AbilityTests.StartGame("MED BAY", 9, 0, new CardID[0], new CardID[0]);
        Done();
        Done();
        Fight();   // nobody defends
        Done();
        Assert.Equal(GamePhase.GAME_OVER, Game.currentPhase);
        Assert.InRange(Game.baseHP, 1, 19);
        Assert.True(Awarded(7));
        Assert.False(Awarded(4) || Awarded(5) || Awarded(6));
    }

    [Fact]
    public void NoAchievementIsTrackedInTheTutorial()
    {
        MainMenu();
        Play.Do("click MenuCanvas/MainMenu/NewGame", "wait 1", "click MenuCanvas/NewGame/Tutorial");
        Until(() => GameController.instance && Game.currentPhase != GamePhase.PRE_GAME, 20);
        Assert.Null(UnityEngine.Object.FindObjectOfType<AchievementManager>());
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<Achievement>());
    }

    [Fact]
    public void TheAchievementsScreenWithoutASignedInUserAsksForSignInAndReportsItFailed()
    {
        MainMenu();
        Play.Do("click MenuCanvas/MainMenu/Extras", "wait 1");
        int n = Runtime.LogLines.Count;
        Play.Do("click MenuCanvas/Extras/Achievements");
        Assert.Equal(new[] { "[Social] ShowAchievements: False, False", "[Social] Authenticating", "[Social] OnAuthenticate: False" },
            Runtime.LogLines.Skip(n).Where(l => l.StartsWith("[Social]")));
        Assert.DoesNotContain("ShowAchievementsUI", Runtime.LogLines);
        Text status = Play.Find("MenuCanvas/StatusPanel/Status").GetComponent<Text>();
        Until(() => status.text == "Could not connect to Google Play Games. Achievements will not be tracked.", 6);
    }

    /// <summary>Where `show` lists the GUI control of that kind and text, the nth one: its row's centre.</summary>
    static string At(string shown, string kind, string text, int nth = 0)
    {
        Match m = Regex.Matches(shown, @"GUI " + kind + @" \((\d+),(\d+) 300x30\): " + Regex.Escape(text) + "\n")[nth];
        return "click 150 " + (int.Parse(m.Groups[2].Value) + 15);
    }

    [Fact]
    public void TheTesterPanelSetsProgressAwardsResetsShowsAndReloads()
    {
        Play.Start("AchievementTester");
        string shown = Play.Do("show");
        Assert.Contains("GUI label (0,1330 300x30): Ten Victories\nGUI slider (0,1365 300x30): 0\nGUI label (0,1400 300x30): 0.00\nGUI button (0,1435 300x30): Update", shown);

        Play.Do(At(shown, "slider", "0", 8), "wait 0.1");   // the middle of the Ten Victories slider
        Assert.Equal(5, Ach("Ten Victories").progressCount);
        Assert.Contains("GUI slider (0,1365 300x30): 5\nGUI label (0,1400 300x30): 0.50", Play.Do("show"));
        Play.Do(At(shown, "button", "Update", 8), "wait 0.1");
        Assert.True(Awarded(9));
        Assert.False(Awarded(8));

        Play.Do(At(shown, "button", "Reset Achievements"), "wait 0.1");
        Assert.Contains("GUI slider (0,1365 300x30): 0\nGUI label (0,1400 300x30): 0.00", Play.Do("show"));
        Play.Do(At(shown, "button", "Show Achievements UI"), "wait 0.1");
        Assert.Contains("ShowAchievementsUI", Runtime.LogLines);
        Play.Do(At(shown, "button", "Reload Scene"), "wait 4");
        Assert.Contains("MenuCanvas/MainMenu/NewGame: [button] PLAY", Play.Do("show"));
        Assert.Null(UnityEngine.Object.FindObjectOfType<AchievementTester>());
    }
}
