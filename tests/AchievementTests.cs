// Achievements (J10, J15): progress from game events in a solo game and the award through analytics (the
// games service has no user), none in the tutorial, the Extras screen without a user, and the tester panel.
using System;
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

    /// <summary>Buys the core (paid by the test's own MarkPaid) and starts a solo game at that difficulty (0 easy, 1 normal, 2 hard).</summary>
    static void StartSolo(int difficulty)
    {
        MainMenu();
        UnityEngine.Purchasing.StoreStandIn.MarkPaid("expansion.onslaught");
        Play.Do("click MenuCanvas/MainMenu/Xenostore", "wait 1");
        ((IPointerTarget)UnityEngine.Object.FindObjectsOfType<ExpansionSelectionButton>().First(b => b.Expansion.id == ExpansionID.ONSLAUGHT).GetComponent<Button>()).Click();
        Play.Do("wait 0.1", "click MenuCanvas/Xenostore/Details/Unlock", "wait 1", "key Escape", "wait 1");
        UnityEngine.Random.InitState(1);
        Play.Do("click MenuCanvas/MainMenu/NewGame", "wait 1", "click MenuCanvas/NewGame/SoloPlay", "wait 1",
            "select MenuCanvas/CreateGameDialog(Clone)/Layout/Difficulty " + difficulty, "click MenuCanvas/CreateGameDialog(Clone)/OK", "wait 1",
            "click MenuCanvas/SoloLobby/StartGame");
        Until(() => Game.currentPhase == GamePhase.ACQUIRE, 20);
    }

    static void Until(Func<bool> done, float seconds)
    {
        for (float t = 0; !done() && t < seconds; t += 0.1f) Play.Do("wait 0.1");
        Assert.True(done());
    }

    /// <summary>Done (Space), answering yes to the warning about what is left.</summary>
    static void Ready()
    {
        Play.Do("wait 1", "key Space", "wait 0.3");
        foreach (DialogBox d in UnityEngine.Object.FindObjectsOfType<DialogBox>()) Play.Do("click " + ObjectPath.Of(d.gameObject) + "/Button1", "wait 0.3");
    }

    static Achievement Ach(string title) => UnityEngine.Object.FindObjectOfType<AchievementManager>().achievements.Single(a => a.name == title);
    static bool Awarded(int id) => Runtime.LogLines.Any(l => l.StartsWith("[AnalyticsManager] ACHIEVEMENT_UNLOCK Event {\"achievement_id\":\"" + id + "\""));

    static Division Div => Division.activeDivision;

    /// <summary>A card of that id put in the own hand, as a hero swap or a purchase leaves it.</summary>
    static Card ToHand(CardID id)
    {
        Card c = PhotonNetwork.InstantiateSceneObject(Card.PathForID(id), Vector3.zero, Quaternion.identity, 0, null).GetComponent<Card>();
        Div.hand.AddCard(c);
        return c;
    }

    /// <summary>Plays the last round to its end: Done through combat until the game is over.</summary>
    static void FinishGame()
    {
        Ready();
        for (int guard = 0; guard < 300 && Game.currentPhase != GamePhase.GAME_OVER; guard++)
            Play.Do(Xenoshyft.Player.Ready ? "wait 0.1" : "key Space", "wait 0.3");
        Assert.Equal(GamePhase.GAME_OVER, Game.currentPhase);
    }

    [Fact]
    public void AnEquippedHeroThreeInstantsAndAWinWithoutDamageAwardEveryKind()
    {
        StartSolo(1);   // normal, the Med Bay, alone
        Assert.Equal(9, UnityEngine.Object.FindObjectOfType<AchievementManager>().transform.childCount);
        Game.Round = 9;
        Ready();

        // Deploy (the request a card dropped on a lane slot makes): the hero, then three pieces of equipment on it.
        Card hero = Game.heroicTroopsDeck.TopCard;
        Div.hand.AddCard(hero);
        hero.PlayCardRequest(Div.lane.nortecSlots[0]);
        Assert.True(Awarded(1));
        foreach (CardID id in new[] { CardID.MKIII_PLASMA_ARC_SHOTGUN, CardID.ATN_CAMO_SKIN, CardID.NANOBOT })
        {
            Assert.False(Awarded(2));
            ToHand(id).PlayCardRequest(Div.lane.nortecSlots[0]);
        }
        Assert.Equal(3, hero.equipment.Count);
        Assert.True(Awarded(2));
        for (int i = 1; i < 4 && Div.hand.cards.Any(c => c.type == CardType.TROOP); i++)   // the militia defends too
            Div.hand.cards.First(c => c.type == CardType.TROOP).PlayCardRequest(Div.lane.nortecSlots[i]);

        // Three instant items of the own hand played this round (as Card.PlayAbility announces them).
        foreach (CardID id in new[] { CardID.MED_PACK, CardID.INFERNO_GRENADE, CardID.PULSAR_BOMB })
        {
            Assert.False(Awarded(3));
            NotificationCenter.NetAnnounce(Notification.ABILITY_PLAYED, ToHand(id), -1, PhotonTargets.All);
        }
        Assert.True(Awarded(3));

        FinishGame();
        Assert.Equal(15, Game.baseHP);
        Assert.True(Awarded(4) && Awarded(5));   // a round and a game without base damage
        Assert.True(Awarded(6) && Awarded(7) && Awarded(8));   // normal or harder, the Med Bay, one player
        Assert.Contains(Runtime.LogLines, l => l.StartsWith("Amplitude: ACHIEVEMENT_UNLOCK") && l.Contains("\"achievement_id\":\"7\""));
        Assert.Equal(1, Ach("Ten Victories").progressCount);   // counted and kept, not yet awarded
        Assert.False(Awarded(9));
    }

    [Fact]
    public void AWinOnEasyWithBaseDamageEarnsNeitherVeteranNorACleanRoundOrGame()
    {
        StartSolo(0);
        Game.Round = 9;
        Ready();
        FinishGame();   // nobody defends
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
