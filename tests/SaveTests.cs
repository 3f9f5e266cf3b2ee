// Autosave and resume of a solo game (J5): a first run plays a new game into DEPLOY and COMBAT and keeps
// its save files; each test then starts a second run on a data folder holding one of them.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

public class SaveRun
{
    public readonly byte[] deploySave, combatSave, prefs;
    public readonly bool savedBeforeDeploy;
    public readonly Game.GameState combatState;
    public readonly string combatDeckShown;

    public SaveRun()
    {
        string data = Boot(null);
        UnityEngine.Purchasing.StoreStandIn.MarkPaid("expansion.onslaught");
        Random.InitState(3);
        // Fights without animation, for speed (the runs after this one keep the option).
        Play.Do("click MenuCanvas/MainMenu/Options", "wait 1", "click MenuCanvas/Options/OptionsScreen(Clone)/DisableAnimation", "key Escape", "wait 1");
        prefs = System.IO.File.ReadAllBytes(data + "/PlayerPrefs.json");
        Play.Do("click MenuCanvas/MainMenu/NewGame", "wait 1", "click MenuCanvas/NewGame/SoloPlay", "wait 1",
            "click MenuCanvas/CreateGameDialog(Clone)/OK", "wait 1", "click MenuCanvas/SoloLobby/StartGame");
        Until(GamePhase.ACQUIRE);
        savedBeforeDeploy = System.IO.File.Exists(File(data));   // DRAW of round 1 is not saved
        Until(GamePhase.DEPLOY);
        deploySave = System.IO.File.ReadAllBytes(File(data));
        Division d = Division.activeDivision;
        for (int i = 0; i < 2 && d.hand.cards.Any(c => c.type == CardType.TROOP); i++)
            Play.Do("drag " + AbilityTests.PathOf(d.hand.cards.First(c => c.type == CardType.TROOP)) + " GameController/CombatHolder0/DivisionLane(Clone)/Slot" + i);
        Until(GamePhase.COMBAT);
        combatSave = System.IO.File.ReadAllBytes(File(data));
        combatState = Game.instance.currentPhaseState;
        combatDeckShown = DeckShown();
    }

    /// <summary>What `show` prints of the active division's deck.</summary>
    public static string DeckShown()
    {
        string deck = ObjectPath.Of(Division.activeDivision.deck.view.gameObject) + "/";
        return string.Join("\n", Play.Do("show").Split('\n').Where(l => l.StartsWith(deck)));
    }

    public static string File(string data) => data + "/dreadmire.sav";

    public static Game.GameState Saved(string data) => (Game.GameState)EasySerializer.DeserializeObjectFromFile(File(data));

    /// <summary>Starts a run of the start on the data folder (a new one if null) up to the main menu.</summary>
    public static string Boot(string data)
    {
        data ??= Directory.CreateTempSubdirectory("save-test").FullName;
        typeof(ExpansionManager).GetField("initialized", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
        Play.Start("AppController", data);
        Play.Do("wait 3");
        if (Play.Find("MenuCanvas/ConfirmDialog(Clone)")) Play.Do("click MenuCanvas/ConfirmDialog(Clone)/Button1", "wait 1");
        return data;
    }

    /// <summary>Presses Done (confirming the warning) until the phase is reached.</summary>
    public static void Until(GamePhase phase)
    {
        for (int i = 0; i < 300 && Game.currentPhase != phase; i++)
            Play.Do(Game.instance && !Xenoshyft.Player.Ready ? "key Space" : "wait 0.1", "wait 0.2", "click GameController/InGameUI/ConfirmDialog(Clone)/Button1");
        Assert.Equal(phase, Game.currentPhase);
    }

}

public class SaveTests : IClassFixture<SaveRun>
{
    readonly SaveRun run;
    public SaveTests(SaveRun run) { this.run = run; }

    /// <summary>A second run on a data folder holding the (changed) save, up to New Game > SoloPlay.</summary>
    string Rerun(byte[] save, System.Action<Game.GameState> change = null)
    {
        string data = Directory.CreateTempSubdirectory("save-test").FullName;
        File.WriteAllBytes(data + "/PlayerPrefs.json", run.prefs);
        File.WriteAllBytes(SaveRun.File(data), save);
        if (change != null)
        {
            var state = SaveRun.Saved(data);
            change(state);
            EasySerializer.SerializeObjectToFile(state, SaveRun.File(data));
        }
        SaveRun.Boot(data);
        UnityEngine.Purchasing.StoreStandIn.MarkPaid("expansion.onslaught");
        Play.Do("click MenuCanvas/MainMenu/NewGame", "wait 1", "click MenuCanvas/NewGame/SoloPlay", "wait 1");
        return data;
    }

    static void Continue()
    {
        Play.Do("click MenuCanvas/ConfirmDialog(Clone)/Button0");
        for (int i = 0; i < 100 && !(Game.instance && Game.instance.currentPhaseState != null); i++) Play.Do("wait 0.2");
    }

    [Fact]
    public void AQuitSoloGameResumesInTheNextRunAtItsSavedPhaseAndGoesOn()
    {
        Assert.False(run.savedBeforeDeploy);
        string data = Rerun(run.combatSave);
        Assert.Equal("CONTINUE", Play.Find("MenuCanvas/ConfirmDialog(Clone)/Button0/Text").GetComponent<UnityEngine.UI.Text>().text);
        Continue();

        // The same game as saved (troops and dealt enemies in the lane, the deck face down), with no new setup dealt.
        Assert.Equal(run.combatDeckShown, SaveRun.DeckShown());
        Assert.Equal(GamePhase.COMBAT, Game.currentPhase);
        Assert.True(run.combatState.Equals(new Game.GameState(Game.instance)));
        Assert.True(run.combatState.Equals(SaveRun.Saved(data)));
        Assert.NotEmpty(run.combatState.divisions[0].lane.nortecSlots[0].cards);
        Assert.NotEmpty(run.combatState.divisions[0].lane.hiveLane.cards);

        // The combat is fought on into the next round, whose DRAW is saved.
        SaveRun.Until(GamePhase.WRAP_UP);
        SaveRun.Until(GamePhase.ACQUIRE);
        Assert.Equal(2, Game.round);
        Assert.Empty(Division.activeDivision.lane.hiveLane.cards);
        Assert.Equal(GamePhase.DRAW, SaveRun.Saved(data).currentPhase);
        Assert.Equal(2, SaveRun.Saved(data).round);
    }

    [Fact]
    public void AResumedGameThatIsLostDeletesItsSave()
    {
        string data = Rerun(run.deploySave, s => s.baseHP = 1);
        Continue();
        Assert.Equal(GamePhase.DEPLOY, Game.currentPhase);
        Assert.Equal(1, Game.baseHP);
        SaveRun.Until(GamePhase.GAME_OVER);
        Assert.False(File.Exists(SaveRun.File(data)));
        Assert.Equal("DEFEAT", Play.Find("GameController/InGameUI/VictoryDialog(Clone)/Title").GetComponent<UnityEngine.UI.Text>().text);
    }

    [Fact]
    public void ADamagedSaveIsLoggedAndStartsNoGame()
    {
        Rerun(run.combatSave.Take(run.combatSave.Length / 2).ToArray());
        Assert.Contains(Runtime.LogLines, l => l.StartsWith("EXCEPTION") && l.Contains("EasySerializer") && !l.Contains("FileNotFound"));
        Assert.Null(Play.Find("MenuCanvas/ConfirmDialog(Clone)"));
        Assert.NotNull(Play.Find("MenuCanvas/CreateGameDialog(Clone)"));
        Assert.Null(Game.instance);
    }

    [Fact]
    public void StartNewDropsTheSaveForANewGame()
    {
        string data = Rerun(run.combatSave);
        UnityEngine.Purchasing.StoreStandIn.MarkPaid("expansion.onslaught");
        Play.Do("click MenuCanvas/ConfirmDialog(Clone)/Button1", "wait 1", "click MenuCanvas/CreateGameDialog(Clone)/OK", "wait 1");
        Assert.True(Play.Find("MenuCanvas/SoloLobby").activeInHierarchy);
        Play.Do("click MenuCanvas/SoloLobby/StartGame");
        SaveRun.Until(GamePhase.DEPLOY);
        Assert.Equal(1, Game.round);
        Assert.True(Game.instance.currentPhaseState.Equals(SaveRun.Saved(data)));
        Assert.False(run.combatState.Equals(SaveRun.Saved(data)));
    }
}
