// The debug tools: the XenoDebugger scene (a solo game under DEBUG_MODE with its seeded decks, its context
// menus), XenoShyftApp's save-file context menus, and DoubleTapTest.
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Host;
using UnityEngine.Purchasing;
using Xunit;

public class DebugTests
{
    /// <summary>Runs the method a [ContextMenu] attribute marks with that item through the start's menu command, as the editor's menu does.</summary>
    static void ContextMenu(string path, string item) { Assert.Equal("", Play.Do("menu " + path + " " + item)); }


    static string Text(string path) => Play.Find(path).GetComponent<UnityEngine.UI.Text>().text;

    [Fact]
    public void ASoloGameUnderTheDebuggerDealsItsSeededHiveCardsAtItsWaveAndBuysWithoutCostOrWaveCheck()
    {
        Play.Start("XenoDebugger");
        Random.InitState(1);   // the same random division each run
        Play.Do("wait 3", "click MenuCanvas/ConfirmDialog(Clone)/Button1", "wait 1");
        StoreStandIn.MarkPaid(ExpansionManager.GetByID(ExpansionID.ONSLAUGHT).unibillID);
        Play.Do("click MenuCanvas/MainMenu/NewGame", "wait 1", "click MenuCanvas/NewGame/SoloPlay", "wait 1",
            "click MenuCanvas/CreateGameDialog(Clone)/OK", "wait 1", "click MenuCanvas/SoloLobby/StartGame");
        for (int i = 0; i < 40 && Game.currentPhase != GamePhase.ACQUIRE; i++) Play.Do("wait 0.5");
        Play.Do("wait 1");   // the menus go

        // Forced wave and round, the weather override, the seeded trash and item decks.
        Assert.Equal(GamePhase.ACQUIRE, Game.currentPhase);
        Assert.Equal("Wave 2/3", Text("GameController/InGameUI/WaveLabel"));
        Assert.Equal("Round 4/9", Text("GameController/InGameUI/RoundLabel"));
        Assert.Equal(Weather.FOG, Game.currentWeather);
        Division d = Division.activeDivision;
        Assert.Contains(d.deck.trash, c => c.id == CardID.MED_BOT);
        var items = Game.itemDecks.Select(k => k.TopCard.id).ToList();
        int at = items.IndexOf(CardID.SAVIOR_ARMOR);   // the seeded decks, in order, after a division's own item deck
        Assert.Equal(CardID.MED_PACK, items[at + 1]);

        // A wave-3 item dearer than the pool is bought, and nothing is paid.
        Card armor = Game.itemDecks[at].TopCard;
        Assert.True(armor.cost > d.Xenosathem && armor.wave > Game.wave);
        int pool = d.Xenosathem;
        Play.Do("drag " + AbilityTests.PathOf(armor) + " GameController/HandHolder0/HandView(Clone)");
        Assert.Same(d.hand, armor.container);
        Assert.Equal(pool, d.Xenosathem);

        // On to combat: the seeded cards come first off the wave's hive deck.
        Play.Do("key Space", "click GameController/InGameUI/ConfirmDialog(Clone)/Button1", "wait 1");
        Play.Do("key Space", "click GameController/InGameUI/ConfirmDialog(Clone)/Button1", "wait 0.2");
        Assert.Equal(GamePhase.COMBAT, Game.currentPhase);
        Assert.Equal(new[] { CardID.BRAIN_MANTIS, CardID.DEATHRIPPER, CardID.TUNNEL_WORM }, d.lane.hiveLane.cards.Select(c => c.id));
    }

    [Fact]
    public void TheDebuggerSurvivesTheBootAndItsContextMenusFillItsIdRanges()
    {
        Play.Start("XenoDebugger");
        Play.Do("wait 3");
        XenoDebugger d = XenoDebugger.instance;
        Assert.True(d && Object.FindObjectOfType<MenuController>());   // the boot went on to the main menu

        ContextMenu("XenoDebugger", "Test Items");
        Assert.Equal(Enumerable.Range(1000, 17).Cast<CardID>(), d.debugItemCards);   // MKII_SPARK_JUMPER... to ATLAS_ARMOR
        ContextMenu("XenoDebugger", "Test Enemies");
        Assert.Equal(Enumerable.Range(3010, 7).Cast<CardID>(), d.debugEnemyCards);   // ACID_LASHER to DEATHRIPPER

        d.endItem = CardID.MED_PACK;
        d.startItem = CardID.MED_BOT;   // end before start: the list is emptied
        ContextMenu("XenoDebugger", "Test Items");
        Assert.Empty(d.debugItemCards);
    }

    [Fact]
    public void DeleteSaveFileRemovesItAndSaveStateWritesTheLoadedStateBackInASoloSessionOnly()
    {
        string data = Directory.CreateTempSubdirectory("game-test").FullName, file = data + "/dreadmire.sav";
        var saved = (Game.GameState)RuntimeHelpers.GetUninitializedObject(typeof(Game.GameState));
        saved.wave = 2; saved.round = 5; saved.baseHP = 7; saved.gameName = "solo";
        EasySerializer.SerializeObjectToFile(saved, file);
        byte[] bytes = File.ReadAllBytes(file);
        Play.Start("AppController", data);
        Play.Do("wait 3", "click MenuCanvas/ConfirmDialog(Clone)/Button1", "wait 1");

        ContextMenu("XenoShyftApp", "Delete save file");
        Assert.False(File.Exists(file));
        ContextMenu("XenoShyftApp", "Save state to file");   // not a solo session yet: nothing is written
        Assert.False(File.Exists(file));

        // Solo play still offers the save held in memory; START NEW makes this a solo session.
        Play.Do("click MenuCanvas/MainMenu/NewGame", "wait 1", "click MenuCanvas/NewGame/SoloPlay", "wait 1");
        Play.Do("click MenuCanvas/ConfirmDialog(Clone)/Button1", "wait 1");
        Assert.True(Game.soloPlay);
        ContextMenu("XenoShyftApp", "Save state to file");
        Assert.Equal(bytes, File.ReadAllBytes(file));
    }

    [Fact]
    public void DoubleTapTestLogsTheClickCountOfEachClick()
    {
        Play.Start("XenoDebugger");
        Play.Do("wait 1");
        int n = Runtime.LogLines.Count;
        Assert.Equal("", Play.Do("click XenoDebugger/DoubleTapTest", "wait 1", "click XenoDebugger/DoubleTapTest", "click XenoDebugger/DoubleTapTest"));
        const string e = "UnityEngine.EventSystems.PointerEventData";
        Assert.Equal(new[] { e, "1", e, "1", e, "2" }, Runtime.LogLines.Skip(n).Where(l => l == "1" || l == "2" || l == e));
    }
}
