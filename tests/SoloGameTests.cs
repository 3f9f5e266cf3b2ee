// A solo game against the hive, played from the start's scenes with the input commands: the lobby and the
// board set up, a round through every phase, defeat and victory, then the rules the rounds rest on.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Host;
using UnityEngine.UI;
using Xunit;

public class SoloGameTests
{
    const string Menu = "MenuCanvas/", UI = "GameController/InGameUI/", Hand = "GameController/HandHolder0/HandView(Clone)";

    static Division Div => Division.activeDivision;
    static string PathOf(Component c) => ObjectPath.Of(c.gameObject);
    static string PathOf(Card c) => AbilityTests.PathOf(c);
    /// <summary>A text of the HUD as the next frame shows it (it is redrawn every fixed step).</summary>
    static string Label(string name)
    {
        Play.Do("wait 0.02");
        GameObject go = Play.Find(UI + name);
        return go.GetComponent<Text>() ? go.GetComponent<Text>().text : go.GetComponent<TMPro.TMP_Text>().text;
    }

    /// <summary>Runs input commands, each of which must find what it acts on.</summary>
    static void Act(params string[] commands)
    {
        foreach (string c in commands) Assert.Equal("", Play.Do(c));
    }

    static void Until(Func<bool> done, float seconds = 30)
    {
        for (float t = 0; !done(); t += 0.1f)
        {
            Assert.True(t < seconds, "timed out in " + Game.currentPhase + " " + Game.combatPhase);
            Play.Do("wait 0.1");
        }
    }

    /// <summary>Boots to the main menu (the privacy question answered, card animations turned off in the options),
    /// with the core paid by the test's own MarkPaid.</summary>
    static void Boot()
    {
        typeof(ExpansionManager).GetField("initialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);   // a new process
        Play.Start("AppController");
        UnityEngine.Random.InitState(7);
        Play.Do("click " + Menu + "ConfirmDialog(Clone)/Button1", "wait 1");
        UnityEngine.Purchasing.StoreStandIn.MarkPaid(ExpansionManager.GetByID(ExpansionID.ONSLAUGHT).unibillID);
        Act("click " + Menu + "MainMenu/Options", "wait 1", "click " + Menu + "Options/OptionsScreen(Clone)/DisableAnimation", "key Escape", "wait 1");
    }

    /// <summary>New game, solo, at a difficulty (0 easy, 1 normal, 2 hard), with the first slot's division picked in the dialog.</summary>
    internal static void CreateSoloGame(int difficulty, int division)
    {
        Act("click " + Menu + "MainMenu/NewGame", "wait 1", "click " + Menu + "NewGame/SoloPlay", "wait 1",
            "select " + Menu + "CreateGameDialog(Clone)/Layout/Difficulty " + difficulty, "click " + Menu + "CreateGameDialog(Clone)/OK", "wait 0.5");
        PickDivision(1, division);
    }

    static void PickDivision(int slot, int button)
    {
        Until(() => Play.Find(Menu + "SoloLobby/Slot" + slot + "/Division/Select").activeInHierarchy, 5);
        Act("click " + Menu + "SoloLobby/Slot" + slot + "/Division/Select", "wait 0.5",
            "click " + Menu + "LobbyDivisionDialog(Clone)/Divisions/DivisionSelectionButton(Clone)[" + button + "]",
            "click " + Menu + "LobbyDivisionDialog(Clone)/Confirm", "wait 1");
    }

    internal static void StartGame()
    {
        Play.Do("click " + Menu + "SoloLobby/StartGame");
        Until(() => Game.currentPhase == GamePhase.ACQUIRE && InGameUI.instance && InGameUI.instance.canvas.enabled);
    }

    static void StartSoloGame(int difficulty, int division)
    {
        Boot();
        CreateSoloGame(difficulty, division);
        StartGame();
    }

    static void PlayResources()
    {
        for (Card c; (c = Div.hand.cards.FirstOrDefault(x => x.type == CardType.RESOURCE)) != null; )
            Act("drag " + PathOf(c) + " WeatherEffects/Table");
        Play.Do("wait 0.1");
    }

    static void Buy(Card c) { Act("drag " + PathOf(c) + " " + Hand); }

    static void Deploy(Card c, int slot) { Act("drag " + PathOf(c) + " " + PathOf(Div.lane.nortecSlots[slot])); }

    /// <summary>A button of the open dialog (a dismissed one may still be fading out under the same name).</summary>
    static string Answer(int button) => PathOf(DialogBox.dialogBoxes.Last().buttons[button]);

    /// <summary>Done (Space), confirming the warning when one comes; a first Done may only turn down an offered ability.</summary>
    static void Done()
    {
        GamePhase phase = Game.currentPhase;
        for (int i = 0; i < 2 && Game.currentPhase == phase; i++)
        {
            Play.Do("wait 0.4", "key Space");   // a second Done within 15 fixed steps is ignored
            if (Game.currentPhase == phase && DialogBox.dialogBoxes.Count > 0) Play.Do("click " + Answer(1));
        }
    }

    /// <summary>Answers an ability that asks for a troop of the lane (a hero swap, an enemy's demand) with the first it takes.</summary>
    internal static bool Target()
    {
        Ability aim = GameController.targetingAbility;
        Card target = aim ? Div.lane.nortecSlots.SelectMany(s => s.cards).FirstOrDefault(aim.CanTarget) : null;
        if (target) Play.Do("click " + PathOf(target), "wait 0.5");   // a second click within 0.25 s would zoom it instead
        return target;
    }

    /// <summary>Steps through combat with Space (Done) whenever it waits for the player, and answers what asks for a troop,
    /// until the condition holds.</summary>
    internal static void Fight(Func<bool> until, float seconds = 120)
    {
        Until(() =>
        {
            if (until() || Target()) return until();
            if (!Xenoshyft.Player.Ready && InGameUI.instance.doneButton.interactable) Play.Do("key Space");
            return false;
        }, seconds);
    }

    /// <summary>Fights the round's combat to its end: the wrap-up, or the game's end.</summary>
    static void FightCombat() { Fight(() => Game.currentPhase != GamePhase.COMBAT); }

    [Fact]
    public void ASoloGameStartsFromTheLobbyWithABoardForEachDivision()
    {
        Boot();
        Play.Do("click " + Menu + "MainMenu/NewGame", "wait 1", "click " + Menu + "NewGame/SoloPlay", "wait 1");
        string dialog = Play.Do("show");
        Assert.Contains(Menu + "CreateGameDialog(Clone)/Layout/CoreGame: [dropdown 0] ONSLAUGHT (ONSLAUGHT)", dialog);
        Assert.Contains(Menu + "CreateGameDialog(Clone)/Layout/Enemy: [dropdown 0] HIVE (HIVE)", dialog);
        Play.Do("click " + Menu + "CreateGameDialog(Clone)/OK", "wait 0.5");
        Assert.True(Play.Find(Menu + "SoloLobby").activeSelf);

        PickDivision(1, 1);                                           // WEAPONS_RESEARCH
        Play.Do("click " + Menu + "SoloLobby/Slot2/Slot");
        PickDivision(2, 0);                                           // MED_BAY, then kicked out again
        Play.Do("click " + Menu + "SoloLobby/Slot3/Slot", "wait 0.1");
        Assert.Equal(new[] { CardID.WEAPONS_RESEARCH, CardID.MED_BAY }, Game.instance.divisions.Select(d => d.id));
        Play.Do("click " + Menu + "SoloLobby/Slot2/Kick", "wait 0.1");
        Assert.Equal(new[] { CardID.WEAPONS_RESEARCH }, Game.instance.divisions.Select(d => d.id));
        string lobby = Play.Do("show");
        Assert.Contains(Menu + "SoloLobby/Slot2/Slot: [button] ADD DIVISION", lobby);
        Assert.Contains(Menu + "SoloLobby/Slot3/Division/Select: [button] RANDOM", lobby);

        Play.Do("click " + Menu + "SoloLobby/StartGame", "wait 1.5");
        Assert.True(Play.Find(Menu + "Loading").activeSelf);
        Assert.Contains(Play.Find(Menu + "Loading/Hint").GetComponent<Text>().text,
            Play.Find(Menu + "Loading").GetComponent<LoadingMenu>().hints.Select(h => h.text.ToUpper()));
        Until(() => Game.currentPhase == GamePhase.ACQUIRE && InGameUI.instance.canvas.enabled);

        // The open slot got a random division; the base has the difficulty's hit points per division.
        Assert.Equal(2, Game.instance.divisions.Count);
        Assert.Equal(CardID.WEAPONS_RESEARCH, Div.id);
        Assert.Equal(30, Game.baseHP);
        int first = Game.instance.firstDivision;                      // drawn at random; combat goes round from it
        Assert.Equal(Game.instance.divisions.Skip(first).Concat(Game.instance.divisions.Take(first)), Game.instance.orderedDivisions);
        Assert.Equal(("Wave 1/3", "Round 1/9", "30"), (Label("WaveLabel"), Label("RoundLabel"), Label("BaseHPLabel")));
        Assert.Equal("ACQUIRE PHASE\n<sprite name=\"Ore\">0", Label("PhaseLabel"));

        // Dashboards: the wave handouts, the core's troops, its hero, the item decks; the hive, boss and weather decks.
        Expansion core = ExpansionManager.GetByID(ExpansionID.ONSLAUGHT);
        Assert.Equal(core.troopCards.Take(Game.troopDecks.Count - 3), Game.troopDecks.Skip(3).Select(d => d.TopCard.id));
        Assert.All(Game.troopDecks.Skip(3), d => Assert.Equal(d.cardCount, d.Count));
        Assert.Equal(core.troopCards.Where(id => id.IsHeroTroop()), Game.heroicTroopsDeck.cards.Select(c => c.id));
        Assert.All(Game.itemDecks, d => Assert.True(d.Count > 0));
        Assert.Equal(3, Game.itemDecks.Single(d => d.card_id == CardID.MKII_SPARK_JUMPER_ASSAULT_RIFLE).cards.Count(c => c.id == CardID.MKII_SPARK_JUMPER_ASSAULT_RIFLE));   // two went to the deck
        Assert.Equal(new[] { 4, 4, 4 }.Select((n, w) => n * HiveWave(w).Length), Game.hiveDecks.Select(d => d.cards.Count));
        Assert.Equal(Enumerable.Range(0, 3).Select(w => BossWave(w).Length), Game.bossDecks.Select(d => d.cards.Count));
        Assert.Equal(0, Game.weatherDeck.Count);
        Assert.NotNull(Limbo.instance);

        // Each division: a lane of four slots, a hand drawn to six with the wave's handout, and a deck of
        // six Xenosathem, four militia and the division's starting cards.
        Assert.Equal(7, Div.hand.Count);
        foreach (Division d in Game.instance.divisions)
        {
            Assert.Equal(4, d.lane.nortecSlots.Count);
            var all = d.hand.cards.Concat(d.deck.cards).Select(c => c.id).ToList();
            Assert.Equal(7, all.Count(id => id == CardID.XENOSATHEM));
            Assert.Equal(d.triggeredAbilities.Any(a => a is MilitiaSpawn) ? 5 : 4, all.Count(id => id == core.militia));
            Assert.Equal(d.startingCards.Length, all.Count(id => d.startingCards.Contains(id)));
        }
    }

    [Fact]
    public void ARoundGoesThroughItsPhasesWithBuyingDeployingAndCombat()
    {
        StartSoloGame(1, 0);   // normal, MED_BAY
        Assert.Equal(("Wave 1/3", "Round 1/9", "15", "7"), (Label("WaveLabel"), Label("RoundLabel"), Label("BaseHPLabel"), Label("HandLabel")));
        int worth = Div.hand.cards.OfType<ResourceCard>().Sum(r => r.value);
        PlayResources();
        Assert.Equal(worth, Div.Xenosathem);
        Assert.Equal("ACQUIRE PHASE\n<sprite name=\"Ore\">" + worth, Label("PhaseLabel"));

        // Bought by dragging a dashboard card into the hand, and undone with its cost refunded.
        DashboardDeck rangers = Game.troopDecks[3];
        Card ranger = rangers.TopCard;
        Buy(ranger);
        Assert.Equal((Div.hand as CardContainer, worth - ranger.cost), (ranger.container, Div.Xenosathem));
        Play.Do("click " + UI + "ButtonRow/UndoButton");
        Assert.Equal((rangers as CardContainer, worth), (ranger.container, Div.Xenosathem));
        // Bought again from the zoomed card's ACQUIRE CARD button.
        Play.Do("wait 0.6", "click " + PathOf(ranger), "click " + PathOf(ranger), "wait 0.5");
        Assert.Contains(UI + "ActionButton: [button] ACQUIRE CARD", Play.Do("show"));
        Play.Do("click " + UI + "ActionButton", "wait 0.5");
        Assert.Equal((Div.hand as CardContainer, worth - ranger.cost), (ranger.container, Div.Xenosathem));

        // Done with Xenosathem left warns; CANCEL stays, CONFIRM goes on to DEPLOY, where the pool is emptied.
        Play.Do("key Space", "wait 0.5");
        Assert.Contains(UI + "ConfirmDialog(Clone)/Text: You still have Xenosathem in your pool.\\n(Med Bay)\\nAre you sure you want to continue?", Play.Do("show"));
        Play.Do("click " + Answer(0), "wait 1");
        Assert.Equal(GamePhase.ACQUIRE, Game.currentPhase);
        Done();
        Assert.Equal((GamePhase.DEPLOY, 0), (Game.currentPhase, Div.Xenosathem));

        // A troop deployed from the hand to a lane slot, undone back to the hand, deployed again.
        Deploy(ranger, 0);
        Assert.Same(Div.lane.nortecSlots[0], ranger.container);
        Play.Do("click " + UI + "ButtonRow/UndoButton");
        Assert.Same(Div.hand, ranger.container);
        Deploy(ranger, 0);
        Assert.Same(Div.lane.nortecSlots[0], ranger.container);
        Play.Do("wait 0.4", "key Space", "wait 0.5");
        Assert.Contains("You still have deployable cards in your hand.", Play.Do("show"));
        Play.Do("click " + Answer(1));
        Assert.Equal(GamePhase.COMBAT, Game.currentPhase);

        // Combat: the hive's cards dealt face down to the lane, then fought one by one.
        Until(() => Div.lane.hiveLane.Count == 3);
        Assert.All(Div.lane.hiveLane.cards, c => Assert.False(c.revealed));
        Fight(() => Game.combatPhase == CombatPhase.REACTION);
        Assert.True(Div.lane.hiveLane[0].revealed);
        Assert.Equal("COMBAT PHASE\nMED BAY - REACTION", Label("PhaseLabel"));
        Assert.Equal("FIGHT!", Label("ButtonRow/DoneButton/Text"));
        FightCombat();
        Assert.Equal(GamePhase.WRAP_UP, Game.currentPhase);
        Assert.Empty(Div.lane.hiveLane.cards);
        Assert.True(ranger.damage > 0 || ranger.IsInTrash);            // it fought the first enemy
        Assert.Contains(" took ", Label("ChatPanel/Messages"));
        Done();
        Assert.Equal((GamePhase.ACQUIRE, "Round 2/9"), (Game.currentPhase, Label("RoundLabel")));
    }

    [Fact]
    public void TheGameIsLostWhenTheBaseFallsAndTheResultLeadsBackToTheMainMenu()
    {
        StartSoloGame(2, 0);   // hard: ten hit points for the one division
        Assert.Equal("10", Label("BaseHPLabel"));
        int rounds = 0;
        while (Game.currentPhase != GamePhase.GAME_OVER)
        {
            Done();   // ACQUIRE, nothing bought
            Done();   // DEPLOY, nothing deployed
            int hp = Game.baseHP;
            FightCombat();
            Assert.True(Game.baseHP < hp, "an undefended lane is overrun");
            rounds++;
            if (Game.currentPhase == GamePhase.WRAP_UP) Done();
        }
        Assert.True(Game.baseHP <= 0);
        Assert.Equal(rounds, Game.round);
        Play.Do("wait 1");
        string shown = Play.Do("show");
        Assert.Contains(UI + "VictoryDialog(Clone)/Title: DEFEAT", shown);
        Assert.Contains("You made it to Round " + Game.round + " of Wave " + Game.wave + ".", shown);
        Assert.Equal("DEFEAT", Label("PhaseLabel"));
        Assert.Equal((1, 1, 0), (PlayerPrefs.GetInt("TotalGames", 0), PlayerPrefs.GetInt("Losses", 0), PlayerPrefs.GetInt("Victories", 0)));

        // CLOSE hides the result, Done brings it back; EXIT leaves the room for the main menu.
        Play.Do("click " + UI + "VictoryDialog(Clone)/Close", "wait 0.5");
        Assert.False(Play.Find(UI + "VictoryDialog(Clone)").activeSelf);
        Play.Do("click " + UI + "ButtonRow/DoneButton", "wait 0.5");
        Assert.True(Play.Find(UI + "VictoryDialog(Clone)").activeSelf);
        Play.Do("click " + UI + "VictoryDialog(Clone)/Exit", "wait 2");
        Assert.Null(PhotonNetwork.room);
        Assert.Null(Play.Find("GameController"));
        Assert.True(Play.Find(Menu + "MainMenu").activeInHierarchy);
    }

    [Fact]
    public void CardsAreBoughtOnlyWithTheirCostInTheirWaveAndPlayedOnlyInTheirPhase()
    {
        StartSoloGame(1, 0);
        Card ranger = Game.troopDecks[3].TopCard, berserker = Game.troopDecks[5].TopCard;
        Card troop = Div.hand.cards.First(c => c.type == CardType.TROOP);
        Buy(ranger);                                            // no Xenosathem played yet
        Assert.Equal((Game.troopDecks[3] as CardContainer, 0), (ranger.container, Div.Xenosathem));
        Deploy(troop, 0);                                       // troops are deployed in DEPLOY only
        Assert.Same(Div.hand, troop.container);

        PlayResources();
        Assert.True(Div.Xenosathem >= berserker.cost && berserker.wave == 2);
        Buy(berserker);                                         // affordable, but of wave 2
        Assert.Same(Game.troopDecks[5], berserker.container);
        Buy(ranger);
        Assert.Same(Div.hand, ranger.container);

        Done();
        Assert.Equal(GamePhase.DEPLOY, Game.currentPhase);
        Card other = Game.troopDecks[4].TopCard;
        Buy(other);                                             // dashboards sell in ACQUIRE only
        Assert.Same(Game.troopDecks[4], other.container);
        Deploy(troop, 0);
        Assert.Same(Div.lane.nortecSlots[0], troop.container);

        Done();
        Fight(() => Game.combatPhase == CombatPhase.REACTION);
        Deploy(ranger, 1);                                      // not an instant: no deploying in combat
        Assert.Same(Div.hand, ranger.container);
    }

    [Fact]
    public void ALaneSlotShiftsItsTroopForANewOneAndTakesEquipmentOnlyOntoItsTroop()
    {
        StartSoloGame(1, 1);   // WEAPONS_RESEARCH: its rifles on the item dashboard
        PlayResources();
        ItemCard gear = Game.itemDecks.Select(d => d.TopCard).OfType<ItemCard>().First(c => c.IsEquipment && c.CanPlay);
        Buy(gear);
        Assert.Same(Div.hand, gear.container);
        Done();

        Card[] militia = Div.hand.cards.Where(c => c.id == CardID.MILITIA).Take(2).ToArray();
        Deploy(militia[0], 0);
        Deploy(militia[1], 0);                                  // the first one moves aside to the next free slot
        Assert.Equal(new[] { militia[1], militia[0] }, Div.lane.nortecSlots.Take(2).Select(s => s[0]));

        Deploy(gear, 2);                                        // no troop in that slot
        Assert.Same(Div.hand, gear.container);
        var (power, hp) = (militia[1].power, militia[1].hp);
        Deploy(gear, 0);
        Assert.Equal((Div.lane.nortecSlots[0] as CardContainer, militia[1]), (gear.container, gear.equipee));
        Assert.Equal((power + gear.power, hp + gear.hp), (militia[1].power, militia[1].hp));
        Play.Do("click " + UI + "ButtonRow/UndoButton");        // undone: back to the hand, unequipped
        Assert.Equal((Div.hand as CardContainer, (Card)null, power), (gear.container, gear.equipee, militia[1].power));
    }

    [Fact]
    public void ABrowsedEmptyDeckIsPassedByAShiftLeavesAFreeSlotsDeployableAndAMandatoryAimHidesDone()
    {
        // The debug scene seeds a deck of five Med Bots (buying is free there) and the Eater of Hope on top of the hive.
        AbilityTests.Open("MED BAY", 1, 1, new[] { CardID.MED_BOT }, new[] { CardID.EATER_OF_HOPE }, new CardID[0], Weather.NONE, new ExpansionID[0]);
        AbilityTests.Started();
        DashboardDeck bots = Game.itemDecks.First(d => d.card_id == CardID.MED_BOT), next = Game.itemDecks[Game.itemDecks.IndexOf(bots) + 1];
        var b = AbilityTests.BuyAndDeploy(CardID.MED_BOT, CardID.MED_BOT, CardID.MED_BOT, CardID.MED_BOT, CardID.MED_BOT, CardID.RANGER, CardID.RANGER, CardID.RANGER);
        Card bot = b[0], r0 = b[5], r1 = b[6], r2 = b[7];

        // Browsing the dashboard back from the next item deck onto the emptied one keeps the zoomed card.
        Assert.Equal(0, bots.Count);
        Act("wait 0.6", "click " + PathOf(next.TopCard), "click " + PathOf(next.TopCard), "wait 0.5");
        Assert.Same(next.TopCard.view, GameController.fullyZoomedCard);
        Act("click " + UI + "PrevButton", "wait 0.5");
        Assert.Same(next.TopCard.view, GameController.fullyZoomedCard);
        Act("click " + PathOf(next.TopCard), "wait 0.5");

        // A troop dropped on an occupied slot pushes its troop into the free slot holding the Med Bot, ahead of it;
        // the troop behind the Med Bot stays.
        AbilityTests.Deploy(r0, 0); AbilityTests.Deploy(bot, 1); AbilityTests.Deploy(r1, 2);
        AbilityTests.Deploy(r2, 0);
        Assert.Equal(new[] { new[] { r2 }, new[] { r0, bot }, new[] { r1 } }, Div.lane.nortecSlots.Take(3).Select(s => s.cards.ToArray()));

        // The Eater of Hope's reveal must be aimed at a troop: no Done while it is.
        AbilityTests.Done();
        AbilitiesPreventionHealingTests.AtReveal(CardID.EATER_OF_HOPE);
        Play.Do("key Space", "wait 0.5");
        Assert.IsType<EaterOfHopeAbility>(GameController.targetingAbility);
        Play.Do("wait 0.1");
        Assert.False(InGameUI.instance.doneButton.gameObject.activeSelf);
        AbilitiesPreventionHealingTests.Click(r1);
        Play.Do("wait 0.1");
        Assert.True(r1.isBurned && InGameUI.instance.doneButton.gameObject.activeSelf);
        AbilityTests.NoFaults();
    }

    [Fact]
    public void AnAbilityIsUsedFromTheZoomedCardOnItsTargetOnceARound()
    {
        StartSoloGame(1, 0);   // MED_BAY: prevent 2 damage to a troop, once a round
        Done();
        Card militia = Div.hand.cards.First(c => c.id == CardID.MILITIA);
        Deploy(militia, 0);
        string icon = "click " + UI + "ActiveDivisionPanel/ActiveDivisionIcon";

        // The division's card zoomed from its icon, its first ability clicked: it targets; CANCEL drops it.
        Act("wait 0.6", icon, "wait 0.5");
        Act("click " + PathOf(Div.view) + "/Abilities/Ability0", "wait 0.1");
        Assert.Same(Div.activeAbilities[0], GameController.targetingAbility);
        Assert.Equal(("CANCEL", Div.activeAbilities[0].targettingText), (Label("ButtonRow/DoneButton/Text"), Label("TargetHelpPanel/TargetHelpText")));
        Act("click " + UI + "ButtonRow/DoneButton", "wait 0.5");
        Assert.Null(GameController.targetingAbility);
        Assert.False(Div.activeAbilities[0].Exhausted);

        // Again, and a troop clicked as its target.
        Act("wait 0.6", icon, "wait 0.5");
        Act("click " + PathOf(Div.view) + "/Abilities/Ability0", "wait 0.1", "click " + PathOf(militia), "wait 0.5");
        Assert.Equal((2, (Ability)null), (militia.DmgPrevention, GameController.targetingAbility));
        Assert.True(Div.activeAbilities[0].Exhausted && InGameUI.instance.abilityTokens[0].enabled);
        Act("wait 0.6", icon, "wait 0.5");
        Act("click " + PathOf(Div.view) + "/Abilities/Ability0", "wait 0.1");
        Assert.Null(GameController.targetingAbility);                 // used up for this round
    }

    [Fact]
    public void NineRoundsAdvanceTheWavesTradeXenosathemAndEndInVictory()
    {
        StartSoloGame(0, 0);   // easy
        Assert.Equal(20, Game.baseHP);
        Func<CardID, int> owned = id => Div.hand.cards.Concat(Div.deck.cards).Concat(Div.deck.trash).Count(c => c.id == id);
        Func<CardID, int> trashed = id => Div.deck.trash.Count(c => c.id == id);
        int trades = 0;
        for (int round = 1; round <= 9; round++)
        {
            Assert.Equal(("Round " + round + "/9", "Wave " + ((round + 2) / 3) + "/3"), (Label("RoundLabel"), Label("WaveLabel")));
            Assert.Contains(Div.hand.cards, c => c.id == Game.troopDecks[Game.wave - 1].card_id);   // the wave's handout
            // The costliest troop it can pay for, while it can; then every troop in the hand to a free slot.
            PlayResources();
            for (Card t; (t = Game.troopDecks.Skip(3).Select(d => d.TopCard).Where(c => c && c.CanPlay).OrderByDescending(c => c.cost).FirstOrDefault()) != null; ) Buy(t);
            Done();
            for (Card t; (t = Div.hand.cards.FirstOrDefault(c => c is Troop)) != null && Div.lane.nortecSlots.Any(s => s.Count == 0); )
                Deploy(t, Div.lane.nortecSlots.FindIndex(s => s.Count == 0));
            Done();
            // Entering the wrap-up, from wave 2 each three trashed Xenosathem go for a XENOSATHEM3 (trashed),
            // and in wave 3 each two trashed XENOSATHEM3 for a XENOSATHEM6.
            var (x1, x3, x6) = (owned(CardID.XENOSATHEM), owned(CardID.XENOSATHEM3), owned(CardID.XENOSATHEM6));
            int k1 = Game.wave > 1 ? trashed(CardID.XENOSATHEM) / 3 : 0, k3 = Game.wave > 2 ? (trashed(CardID.XENOSATHEM3) + k1) / 2 : 0;
            FightCombat();
            // With no hand or lane left to tend the wrap-up passes by itself, into the next round's handout;
            // with a hero to swap in it offers the swap.
            CardID handout = Game.currentPhase == GamePhase.ACQUIRE ? Game.troopDecks[Game.wave - 1].card_id : CardID.NONE;
            Func<CardID, int> kept = id => owned(id) - (id == handout ? 1 : 0);
            Assert.Equal((x1 - 3 * k1, x3 + k1 - 2 * k3, x6 + k3), (kept(CardID.XENOSATHEM), kept(CardID.XENOSATHEM3), kept(CardID.XENOSATHEM6)));
            trades += k1 + k3;
            while (Target()) { }
            if (Game.currentPhase == GamePhase.WRAP_UP) Done();
        }
        Assert.True(trades > 0);
        Assert.Equal(GamePhase.GAME_OVER, Game.currentPhase);
        Play.Do("wait 1");
        string shown = Play.Do("show");
        Assert.Contains(UI + "VictoryDialog(Clone)/Title: VICTORY", shown);
        Assert.Contains("The Nortec Corporation outpost has been successfully defended.", shown);
        Assert.Equal((1, 1, 0), (PlayerPrefs.GetInt("TotalGames", 0), PlayerPrefs.GetInt("Victories", 0), PlayerPrefs.GetInt("Losses", 0)));
    }

    static CardID[] HiveWave(int wave)
    {
        Expansion e = ExpansionManager.GetByID(ExpansionID.HIVE_COMMON);
        return wave == 0 ? e.hiveWave1 : wave == 1 ? e.hiveWave2 : e.hiveWave3;
    }

    static CardID[] BossWave(int wave)
    {
        Expansion e = ExpansionManager.GetByID(ExpansionID.HIVE_COMMON);
        return wave == 0 ? e.bossesWave1 : wave == 1 ? e.bossesWave2 : e.bossesWave3;
    }
}
