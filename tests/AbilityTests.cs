// The cards' abilities in real solo games: the debug scene seeds the item decks and the hive deck with the cards a
// test needs (and makes buying free); the abilities run through the game's own input paths.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

public class AbilityTests
{
    internal const string UI = "GameController/InGameUI/", Table = "WeatherEffects/Table";

    internal static Division Div => Division.activeDivision;
    internal static string Hand => ObjectPath.Of(Div.hand.view.gameObject);
    internal static string Slot(int i) => ObjectPath.Of(Div.lane.nortecSlots[i].gameObject);
    /// <summary>The path of a card's view; a view whose siblings share its name (copies in a pile) is named apart first.</summary>
    internal static string PathOf(Card c)
    {
        GameObject v = c.view.gameObject;
        if (v.transform.parent.Cast<Transform>().Count(t => t.name == v.name) > 1) v.name += "#" + c.photonView.viewID;
        return ObjectPath.Of(v);
    }
    internal static Card InHand(CardID id) => Div.hand.cards.First(c => c.id == id);
    internal static void DoubleClick(Card c) { string p = PathOf(c); Play.Do("click " + p, "click " + p, "wait 0.3"); }

    static void StartGame(string division, CardID[] items, params CardID[] enemies) => StartGame(division, 1, 1, items, enemies);

    /// <summary>A solo game of the first core with one division (picked in the lobby) at a difficulty (0 easy, 1 normal,
    /// 2 hard), started and played up to its first acquire phase: see Open.</summary>
    internal static void StartGame(string division, int round, int difficulty, CardID[] items, CardID[] enemies, params ExpansionID[] expansions)
    {
        Open(division, round, difficulty, items, enemies, new CardID[0], Weather.NONE, expansions);
        Started();
    }

    /// <summary>The solo game as far as its start: the debug scene starts it at that round in that weather, seeds the first
    /// item decks, puts the enemies on top of the round's hive deck and the trashed cards in the discard pile; the
    /// expansions chosen in the create dialog, the core and every expansion holding a seeded card are paid (by the test's
    /// own MarkPaid).</summary>
    internal static void Open(string division, int round, int difficulty, CardID[] items, CardID[] enemies, CardID[] trashed, Weather weather, ExpansionID[] expansions)
    {
        typeof(ExpansionManager).GetField("initialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        Play.Start("XenoDebugger");
        XenoDebugger d = XenoDebugger.instance;
        d.debugWeather = weather; d.debugWave = (round + 2) / 3; d.debugRound = round;
        d.debugItemCards = items.ToList(); d.debugEnemyCards = enemies.ToList(); d.debugTrashedCards = trashed.ToList();
        Play.Do("wait 3", "click MenuCanvas/ConfirmDialog(Clone)/Button1", "wait 1");
        CardID[] seeded = items.Concat(enemies).Concat(trashed).ToArray();
        foreach (Expansion e in ExpansionManager.AllExpansions())
        {
            var ids = new List<CardID>();
            e.GetAllCardIDs(ids);
            if (e.id == ExpansionID.ONSLAUGHT || expansions.Contains(e.id) || ids.Intersect(seeded).Any()) UnityEngine.Purchasing.StoreStandIn.MarkPaid(e.unibillID);
        }
        Play.Do("click MenuCanvas/MainMenu/NewGame", "wait 1", "click MenuCanvas/NewGame/SoloPlay", "wait 1");
        // The core chosen, else ONSLAUGHT (the dialog shows DREADMIRE once that is paid).
        const string core = "MenuCanvas/CreateGameDialog(Clone)/Layout/CoreGame";
        ExpansionID box = expansions.Where(e => ExpansionManager.GetByID(e).IsCore).DefaultIfEmpty(ExpansionID.ONSLAUGHT).First();
        Play.Do("select " + core + " " + Play.Find(core).GetComponent<UnityEngine.UI.Dropdown>().options.FindIndex(o => o.text.Split(' ')[0] == box.ToString()));
        foreach (ExpansionID e in expansions.Where(e => !ExpansionManager.GetByID(e).IsCore))
            Play.Do("click " + ObjectPath.Of(UnityEngine.Object.FindObjectsOfType<ExpansionSelectionButton>().First(b => b.Expansion.id == e).gameObject));
        Play.Do("select MenuCanvas/CreateGameDialog(Clone)/Layout/Difficulty " + difficulty,
            "click MenuCanvas/CreateGameDialog(Clone)/OK", "wait 1", "click MenuCanvas/SoloLobby/Slot1/Division/Select", "wait 1");
        GameObject button = UnityEngine.Object.FindObjectsOfType<DivisionSelectionButton>().First(b => b.buttonTitle.text == division).gameObject;
        Play.Do("click " + ObjectPath.Of(button), "click MenuCanvas/LobbyDivisionDialog(Clone)/Confirm", "wait 1", "click MenuCanvas/SoloLobby/StartGame");
    }

    /// <summary>Waits for the first acquire phase.</summary>
    internal static void Started()
    {
        for (int i = 0; i < 40 && !(Game.currentPhase == GamePhase.ACQUIRE && InGameUI.instance && InGameUI.instance.canvas.enabled); i++) Play.Do("wait 0.5");
        Assert.Equal(GamePhase.ACQUIRE, Game.currentPhase);
        Play.Do("wait 1");
    }

    /// <summary>Buys the top cards of the item decks holding these ids, then goes on to the deploy phase.</summary>
    internal static List<Card> BuyAndDeploy(params CardID[] ids)
    {
        var bought = new List<Card>();
        foreach (CardID id in ids)
        {
            Card c = Game.itemDecks.Concat(Game.troopDecks).First(k => k.TopCard && k.TopCard.id == id).TopCard;
            Play.Do("drag " + PathOf(c) + " " + Hand, "wait 0.3");
            Assert.Same(Div.hand, c.container);
            bought.Add(c);
        }
        Done();
        Assert.Equal(GamePhase.DEPLOY, Game.currentPhase);
        return bought;
    }

    internal static void Done()
    {
        GamePhase phase = Game.currentPhase;
        Play.Do("key Space", "wait 0.3");
        if (Game.currentPhase == phase && Play.Find(UI + "ConfirmDialog(Clone)")) Play.Do("click " + UI + "ConfirmDialog(Clone)/Button1", "wait 0.3");
    }

    internal static void Deploy(Card c, int slot) { Play.Do("drag " + PathOf(c) + " " + Slot(slot), "wait 0.3"); }

    internal static void NoFaults() => Assert.Empty(Runtime.LogLines.Where(l => l.StartsWith("EXCEPTION") && !l.Contains(".sav'")));

    [Fact]
    public void ATriggeredAbilityRunsOnItsNotification()
    {
        // Recon Command's Militia Spawn hears ROUND_STARTED: the trigger is queued and played, a fifth Militia joins the hand.
        StartGame("RECON COMMAND", new CardID[0]);
        var militia = Div.hand.cards.Concat(Div.deck.cards).Where(c => c.id == CardID.MILITIA).ToList();
        Assert.Equal(5, militia.Count);
        Assert.Equal(Div.hand.cards.Count(c => c.id == CardID.MILITIA), militia.Count - Div.deck.cards.Count(c => c.id == CardID.MILITIA));
        Assert.Equal(1, Div.triggeredAbilities[0].usesThisGame);
        Assert.Empty(GameController.triggeredAbilities);
        NoFaults();
    }

    [Fact]
    public void AnActiveAbilityRunsThroughUseAbilityAndItsTargeting()
    {
        // Arachne on the Ranger: USE ABILITY, the Militia is targeted (2 damage prevented), then its triggered move
        // asks for a slot and the Militia moves there.
        StartGame("RECON COMMAND", new[] { CardID.ARACHNE });
        List<Card> bought = BuyAndDeploy(CardID.ARACHNE, CardID.RANGER);
        Card arachne = bought[0], ranger = bought[1], militia = InHand(CardID.MILITIA);
        Deploy(militia, 0); Deploy(ranger, 1); Deploy(arachne, 1);
        Assert.Same(ranger, ((ItemCard)arachne).equipee);
        Play.Do("wait 1");
        DoubleClick(arachne);
        Assert.Equal("USE ABILITY", Play.Find(UI + "ActionButton").GetComponentInChildren<UnityEngine.UI.Text>().text);
        Play.Do("click " + UI + "ActionButton", "wait 0.2");
        Assert.Same(arachne.activeAbility, GameController.targetingAbility);
        Assert.False(arachne.activeAbility.CanTarget(arachne));
        Play.Do("click " + PathOf(militia), "wait 0.4");
        Assert.Equal(2, militia.DmgPrevention);
        Assert.IsType<MoveTroopAbility>(GameController.targetingAbility);
        Play.Do("click " + Slot(3), "wait 0.3");
        Assert.Same(Div.lane.nortecSlots[3], militia.container);
        Assert.True(arachne.activeAbility.Exhausted);
        NoFaults();
    }

    [Fact]
    public void EquipmentPassesItsBuffToTheTroopCarryingIt()
    {
        // The Marsh Carbine buffs itself by the wave when it comes into play (1 + 1); equipped, the Ranger carries it.
        StartGame("RECON COMMAND", new[] { CardID.MARSH_CARBINE });
        List<Card> bought = BuyAndDeploy(CardID.MARSH_CARBINE, CardID.RANGER);
        Card carbine = bought[0], ranger = bought[1];
        Assert.Equal(2, carbine.power);
        Deploy(ranger, 0); Deploy(carbine, 0);
        Assert.Equal(2 + 2, ranger.power);
        NoFaults();
    }

    [Fact]
    public void AnItemDroppedAnywhereCastsItsAbility()
    {
        // The Stimpack dropped on the table asks for a troop: +1 power this round, and the Stimpack goes to the trash.
        StartGame("RECON COMMAND", new[] { CardID.STIMPACK });
        List<Card> bought = BuyAndDeploy(CardID.STIMPACK, CardID.RANGER);
        Card stimpack = bought[0], ranger = bought[1];
        Deploy(ranger, 0);
        Play.Do("drag " + PathOf(stimpack) + " " + Table, "wait 0.2");
        Assert.Same(stimpack.activeAbility, GameController.targetingAbility);
        Play.Do("click " + PathOf(ranger), "wait 0.4");
        Assert.Equal(3, ranger.power);
        Assert.True(stimpack.IsInTrash);
        Done();
        Assert.Equal(GamePhase.COMBAT, Game.currentPhase);
        NoFaults();
    }

    [Fact]
    public void ADivisionAbilityRunsFromTheZoomedDivision()
    {
        // Weapons Research, zoomed from its icon: its first ability (+2 power this round) targets the Ranger.
        StartGame("WEAPONS RESEARCH", new CardID[0]);
        Card ranger = Game.troopDecks[3].TopCard;
        Assert.Equal(CardID.RANGER, ranger.id);
        Play.Do("drag " + PathOf(ranger) + " " + Hand, "wait 0.3");
        Done();
        Deploy(ranger, 0);
        Play.Do("click " + UI + "ActiveDivisionPanel/ActiveDivisionIcon", "wait 0.5");
        Assert.Same(Div.view, GameController.fullyZoomedCard);
        Play.Do("click " + ObjectPath.Of(Div.view.transform.Find("Abilities/Ability0").gameObject), "wait 0.2");
        Assert.Same(Div.activeAbilities[0], GameController.targetingAbility);
        Play.Do("click " + PathOf(ranger), "wait 0.4");
        Assert.Equal(4, ranger.power);
        Assert.True(Div.activeAbilities[0].Exhausted);
        NoFaults();
    }

    [Fact]
    public void AnAbilityEffectCallsBackWhenItEnds()
    {
        // In the reaction step a Frag Grenade thrown at the Devourer: 3 damage, and the enemy's view waits for the grenade's
        // flight, which returns to its pool when it lands.
        StartGame("RECON COMMAND", new[] { CardID.FRAG_GRENADE }, CardID.DEVOURER);
        List<Card> bought = BuyAndDeploy(CardID.FRAG_GRENADE, CardID.RANGER);
        Card grenade = bought[0];
        Deploy(bought[1], 0);
        Done();
        for (int i = 0; i < 60 && !(Game.combatPhase == CombatPhase.REACTION && !Xenoshyft.Player.Ready); i++)
            Play.Do(Xenoshyft.Player.Ready ? "wait 0.2" : "key Space", "wait 0.2");
        Card devourer = Div.lane.hiveLane[0];
        Assert.Equal((CardID.DEVOURER, CombatPhase.REACTION), (devourer.id, Game.combatPhase));
        Play.Do("click " + PathOf(devourer), "wait 0.5", "drag " + PathOf(grenade) + " " + Table, "wait 0.2");   // a click ends the combat view
        Assert.Same(grenade.activeAbility, GameController.targetingAbility);
        Assert.True(grenade.activeAbility.CanTarget(devourer));
        Play.Do("click " + PathOf(devourer), "wait 0.3");
        Assert.Equal(3, devourer.damage);
        FieldInfo fx = typeof(CardView).GetField("abilityFX", BindingFlags.NonPublic | BindingFlags.Instance);
        var flying = (Transform)fx.GetValue(devourer.view);
        Assert.True(flying && flying.gameObject.activeSelf && flying.GetComponent<GrenadeProjectile>());
        Play.Do("wait 1");
        Assert.False(flying.gameObject.activeSelf);
        Assert.Null((Transform)fx.GetValue(devourer.view));
        NoFaults();
    }

    [Fact]
    public void EveryAbilityClassIsCarriedByACardOfAnExpansion()
    {
        // A card carries its abilities in its triggered list, its active ability and (a division) its ability list; an
        // ability can name another (a buff it hands out, a trigger it injects).
        Runtime.Reset();
        var carried = new HashSet<Type>();
        void Walk(Ability a)
        {
            if (!a || !carried.Add(a.GetType())) return;
            foreach (FieldInfo f in a.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).Where(f => typeof(Ability).IsAssignableFrom(f.FieldType)))
                Walk((Ability)f.GetValue(a));
        }
        foreach (Expansion e in Prefabs.LoadAll("Expansions", typeof(Expansion)).Cast<Expansion>())
        {
            var ids = new List<CardID>();
            e.GetAllCardIDs(ids);
            foreach (Card c in ids.Select(Card.LoadByID).Concat(e.divisions))
            {
                foreach (Ability a in c.triggeredAbilities.Append(c.activeAbilityPrefab).Concat((c as Division)?.activeAbilities ?? new Ability[0])) Walk(a);
                Assert.All(c.triggeredAbilities, a => Assert.IsAssignableFrom<TriggeredAbility>(a));
            }
        }
        var all = typeof(Ability).Assembly.GetTypes().Where(t => typeof(Ability).IsAssignableFrom(t) && !t.IsAbstract && t != typeof(Ability));
        Assert.Empty(all.Where(t => !carried.Contains(t)).Select(t => t.Name));
    }
}
