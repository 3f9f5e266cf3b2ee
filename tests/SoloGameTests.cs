using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Host;
using Xunit;
using Xunit.Abstractions;

public class SoloGameTests
{
    readonly ITestOutputHelper o;
    public SoloGameTests(ITestOutputHelper o) { this.o = o; }

    const string UI = "GameController/InGameUI/";

    /// <summary>The path of a card's view; a view whose siblings share its name (copies in a pile) is named apart first.</summary>
    static string PathOf(Card c)
    {
        GameObject v = c.view.gameObject;
        if (v.transform.parent.Cast<Transform>().Count(t => t.name == v.name) > 1) v.name += "#" + c.photonView.viewID;
        return ObjectPath.Of(v);
    }

    static void Press(Component c) { ((IPointerTarget)c.GetComponent<UnityEngine.UI.Button>()).Click(); Runtime.Frame(); }

    /// <summary>Boots to the main menu and buys the core in the store (paid by the test's own MarkPaid).</summary>
    static void BootAndBuyCore()
    {
        typeof(ExpansionManager).GetField("initialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        if (Directory.Exists("/tmp/game-res")) Prefabs.Root = "/tmp/game-res";
        Play.Start("AppController");
        Play.Do("wait 3", "click MenuCanvas/ConfirmDialog(Clone)/Button1", "wait 1");
        UnityEngine.Purchasing.StoreStandIn.MarkPaid(ExpansionManager.GetByID(ExpansionID.ONSLAUGHT).unibillID);
        Play.Do("click MenuCanvas/MainMenu/Xenostore", "wait 1");
        Press(Object.FindObjectsOfType<ExpansionSelectionButton>().First(b => b.Expansion.id == ExpansionID.ONSLAUGHT));
        Play.Do("click MenuCanvas/Xenostore/Details/Unlock", "wait 1", "key Escape", "wait 1");
    }

    static Division Div => Division.activeDivision;

    /// <summary>Plays one round as a user: resources played, the dearest affordable troops bought, all troops deployed, combat stepped with Space.</summary>
    void PlayRound(bool defend = true)
    {
        const string hand = "GameController/HandHolder0/HandView(Clone)";
        Assert.Equal(GamePhase.ACQUIRE, Game.currentPhase);
        while (Div.hand.cards.Any(c => c.type == CardType.RESOURCE))
            Play.Do("drag " + PathOf(Div.hand.cards.First(c => c.type == CardType.RESOURCE)) + " WeatherEffects/Table");
        if (defend)
            for (DashboardDeck deck; (deck = Game.troopDecks.Skip(3).Where(k => k.TopCard && k.TopCard.cost <= Div.Xenosathem).OrderBy(k => k.TopCard.cost).LastOrDefault()) != null; )
                Play.Do("drag " + PathOf(deck.TopCard) + " " + hand);
        Play.Do("key Space");
        if (Game.currentPhase == GamePhase.ACQUIRE) Play.Do("click " + UI + "ConfirmDialog(Clone)/Button1");
        Assert.Equal(GamePhase.DEPLOY, Game.currentPhase);
        string lane = "GameController/CombatHolder0/DivisionLane(Clone)/";
        if (defend)
            for (int i = 0; i < 4 && Div.hand.cards.Any(c => c.type == CardType.TROOP); i++)
                if (Div.lane.nortecSlots[i].Count == 0)
                    Play.Do("drag " + PathOf(Div.hand.cards.Where(c => c.type == CardType.TROOP).OrderBy(c => c.power).Last()) + " " + lane + "Slot" + i);
        Play.Do("wait 0.3", "key Space");
        if (Game.currentPhase == GamePhase.DEPLOY) Play.Do("click " + UI + "ConfirmDialog(Clone)/Button1");
        int round = Game.round;
        while (Game.round == round && Game.currentPhase != GamePhase.GAME_OVER)
            Play.Do(Xenoshyft.Player.Ready ? "wait 0.1" : "key Space", "wait 0.3");
    }

    [Fact]
    public void Scratch()
    {
        BootAndBuyCore();
        Random.InitState(1);
        Play.Do("click MenuCanvas/MainMenu/Options", "wait 1", "click MenuCanvas/Options/OptionsScreen(Clone)/DisableAnimation", "key Escape", "wait 1");
        Play.Do("click MenuCanvas/MainMenu/NewGame", "wait 1", "click MenuCanvas/NewGame/SoloPlay", "wait 1");
        Play.Do("select MenuCanvas/CreateGameDialog(Clone)/Layout/Difficulty 0", "click MenuCanvas/CreateGameDialog(Clone)/OK", "wait 1");
        Play.Do("click MenuCanvas/SoloLobby/StartGame", "wait 12");
        o.WriteLine(Game.currentPhase + " frame " + Time.frameCount + " hp " + Game.baseHP);
        var sw = System.Diagnostics.Stopwatch.StartNew();
        while (Game.currentPhase != GamePhase.GAME_OVER)
        {
            int f = Time.frameCount;
            PlayRound();
            o.WriteLine("round -> " + Game.round + " wave " + Game.wave + " " + Game.currentPhase + " frames " + (Time.frameCount - f) + " hp " + Game.baseHP + " ms " + sw.ElapsedMilliseconds);
        }
        o.WriteLine(Play.Do("wait 2", "show"));
        foreach (string l in Runtime.LogLines.Where(l => l.StartsWith("EXCEPTION") || l.StartsWith("ERROR")).Distinct().Take(30)) o.WriteLine(l);
    }
}

public class SoloScratch2
{
    readonly ITestOutputHelper o;
    public SoloScratch2(ITestOutputHelper o) { this.o = o; }
    [Fact]
    public void Statics()
    {
        var f = typeof(StatusPanel).GetField("messageQueue", BindingFlags.Static | BindingFlags.NonPublic);
        o.WriteLine("before: " + (f.GetValue(null) == null));
        if (Directory.Exists("/tmp/game-res")) Prefabs.Root = "/tmp/game-res";
        Play.Start("AppController");
        o.WriteLine("after: " + (f.GetValue(null) == null));
        var g = typeof(DialogBox).GetField("dialogBoxes", BindingFlags.Static | BindingFlags.Public);
        o.WriteLine("dialogBoxes: " + (g.GetValue(null) == null));
    }
}
