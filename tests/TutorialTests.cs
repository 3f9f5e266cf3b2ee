using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

/// <summary>The tutorial (J6): from the New Game menu through every step to EXIT TUTORIAL, played with the input commands.</summary>
public class TutorialTests
{
    const string UI = "GameController/InGameUI/", Table = "WeatherEffects/Table", Icon = UI + "ActiveDivisionPanel/ActiveDivisionIcon";

    static TutorialController tut;
    static TutorialController Tut => tut ? tut : tut = Object.FindObjectOfType<TutorialController>();
    /// <summary>The step the panel shows (the step texts differ).</summary>
    static int Step => Tut.steps.FindIndex(s => s.text == Tut.tutorialText.text);
    static Division Div => Division.activeDivision;
    static Division Ally => Game.instance.divisions.First(d => d != Div);


    static string Slot(Division d, int i) => ObjectPath.Of(d.lane.nortecSlots[i].gameObject);
    static string Hand => ObjectPath.Of(Div.hand.view.gameObject);
    static Card InHand(CardID id) => Div.hand.cards.First(c => c.id == id);
    static string DoubleClick(Card c) { string p = AbilityTests.PathOf(c); return Play.Do("click " + p, "click " + p, "wait 0.3"); }

    /// <summary>Boots, answers the privacy question and opens the tutorial from the New Game menu, up to its first step.</summary>
    static void OpenTutorial()
    {
        Play.Start("AppController");
        Play.Do("wait 3", "click MenuCanvas/ConfirmDialog(Clone)/Button1", "wait 1", "click MenuCanvas/MainMenu/NewGame", "wait 1", "click MenuCanvas/NewGame/Tutorial");
        for (int i = 0; i < 40 && (!Tut || Step < 0); i++) Play.Do("wait 0.5");
    }

    /// <summary>Plays a resource first, else buys the dashboard card.</summary>
    static void Buy(Card card)
    {
        Card resource = Div.hand.cards.FirstOrDefault(c => c.type == CardType.RESOURCE);
        Play.Do("drag " + AbilityTests.PathOf(resource ?? card) + " " + (resource ? Table : Hand), "wait 0.2");
    }

    /// <summary>A Med Pack from the hand onto the table, then the troop to heal (a click first ends the combat view).</summary>
    static void Heal(Card troop)
    {
        Play.Do("click " + AbilityTests.PathOf(Game.instance.CurrentDivision.lane.hiveLane[0]), "drag " + AbilityTests.PathOf(InHand(CardID.MED_PACK)) + " " + Table, "click " + AbilityTests.PathOf(troop), "wait 0.5");
    }

    /// <summary>What the shown step asks of the player: NEXT on an explanation, DONE (and YES to a warning) when the game must go on.</summary>
    static void Act(int step)
    {
        if (DialogBox.dialogBoxes.Count > 0) { Play.Do("click " + UI + "ConfirmDialog(Clone)/Button1", "wait 0.2"); return; }
        if (Tut.steps[step].skippable) { Play.Do("click " + UI + "TutorialPanel(Clone)/Next"); return; }
        bool acquire = Game.currentPhase == GamePhase.ACQUIRE;
        switch (step)
        {
            case 9: Play.Do("drag " + AbilityTests.PathOf(Div.hand.cards.First(c => c.type == CardType.RESOURCE)) + " " + Table); return;
            case 12: Play.Do("scroll 2", "click " + Icon, "click " + Icon); return;
            case 13: Buy(Game.itemDecks[0].TopCard); return;
            case 14: Buy(Game.troopDecks[3].TopCard); return;
            case 15: Buy(Game.itemDecks[1].TopCard); return;
            case 17: Play.Do("drag " + AbilityTests.PathOf(InHand(CardID.RANGER)) + " " + Slot(Div, 0)); return;
            case 18: Play.Do("drag " + AbilityTests.PathOf(InHand(CardID.MKIII_PLASMA_ARC_SHOTGUN)) + " " + Slot(Div, 0)); return;
            case 19: Play.Do("drag " + AbilityTests.PathOf(InHand(CardID.MILITIA)) + " " + Slot(Div, Div.lane.nortecSlots[1].Count == 0 ? 1 : 2)); return;
            case 25: if (Game.combatPhase == CombatPhase.REACTION) { Heal(Div.lane.nortecSlots[0][0]); return; } break;
            case 31: DoubleClick(Div.lane.nortecSlots[0][0].equipment[0]); return;
            case 43: Buy(Game.itemDecks[3].TopCard); return;
            case 45: if (!acquire) { Play.Do("drag " + AbilityTests.PathOf(InHand(CardID.MILITIA)) + " " + Slot(Div, Div.lane.nortecSlots[0].Count == 0 ? 0 : 1)); return; } break;
            case 47: Play.Do("drag " + AbilityTests.PathOf(InHand(CardID.TSP_LIFEGUARD_ARMOR)) + " " + Slot(Ally, 0)); return;
            case 49: Heal(Ally.lane.nortecSlots[0][0]); return;
            case 53: Buy(Game.itemDecks[4].TopCard); return;
            case 55: if (!acquire) { Play.Do("drag " + AbilityTests.PathOf(InHand(Div.lane.nortecSlots[0].Count == 0 ? CardID.MILITIA : CardID.ATN_CAMO_SKIN)) + " " + Slot(Div, 0)); return; } break;
            case 57: DoubleClick(Div.lane.nortecSlots[0][0].equipment[0]); Play.Do("click " + UI + "ActionButton", "wait 0.3"); return;
        }
        if (GameController.instance.inGameUI.doneButton.gameObject.activeInHierarchy && !Xenoshyft.Player.Ready) Play.Do("click " + UI + "ButtonRow/DoneButton");
        Play.Do("wait 0.5");
    }

    /// <summary>Acts until the tutorial shows the given step (or is complete, for -1); fails on a step that does not move on.</summary>
    static void PlayUntil(int step)
    {
        for (int last = -1, tries = 0; step < 0 ? !TutorialController.tutorialComplete.Value : Step < step; tries++)
        {
            int now = Step;
            if (now != last) { last = now; tries = 0; }
            Assert.True(tries < 100, "the tutorial does not move on from step " + now + " (" + Game.currentPhase + "/" + Game.combatPhase + ")");
            Act(now);
        }
    }

    [Fact]
    public void TutorialPlaysFromTheNewGameMenuToTheMainMenu()
    {
        OpenTutorial();
        Assert.Equal("Tutorial", PhotonNetwork.room.name);
        Assert.IsType<TutorialGame>(Game.instance);
        Assert.Equal(new[] { ExpansionID.ONSLAUGHT }, Game.instance.Expansions.Select(e => e.id));
        Assert.Equal((EnemyType.HIVE, GameDifficulty.NORMAL, CardID.MED_BAY), (Game.instance.EnemyType, Game.instance.Difficulty, Div.id));
        Assert.False(Play.Find(UI + "ChatButton").activeInHierarchy);
        Assert.Equal(new[] { CardID.MKIII_PLASMA_ARC_SHOTGUN, CardID.MKII_SPARK_JUMPER_ASSAULT_RIFLE, CardID.TSP_LIFEGUARD_ARMOR, CardID.ATN_CAMO_SKIN },
            Game.itemDecks.Skip(1).Take(4).Select(d => d.TopCard.id));
        Assert.Empty(Object.FindObjectsOfType<Achievement>());
        Assert.Equal(0, Step);

        // A card is locked until its step: the Med Pack on the dashboard cannot be bought while the Xenosathem are played.
        PlayUntil(10);
        Card medPack = Game.itemDecks[0].TopCard;
        Play.Do("drag " + AbilityTests.PathOf(medPack) + " " + Hand);
        Assert.Equal((5, ContainerType.EXPLORE), (Div.Xenosathem, medPack.container.type));
        PlayUntil(14);
        Assert.Equal(Div.hand, medPack.container);

        // Step 42: Weapons Research joins with its fixed hand, and its lane fights first.
        PlayUntil(43);
        Assert.Equal(CardID.WEAPONS_RESEARCH, Ally.id);
        Assert.Equal(new[] { CardID.MILITIA, CardID.MILITIA, CardID.MKII_SPARK_JUMPER_ASSAULT_RIFLE, CardID.MKII_SPARK_JUMPER_ASSAULT_RIFLE, CardID.XENOSATHEM, CardID.XENOSATHEM },
            Ally.hand.cards.Select(c => c.id).OrderBy(id => id.ToString()));
        Assert.Equal(Ally, Game.instance.orderedDivisions[0]);

        // Step 52: the ally has left, and night falls over round 2.
        PlayUntil(53);
        Assert.Equal(new[] { Div }, Game.instance.divisions);
        Assert.True(Game.currentWeather.IsNight());
        Assert.Equal(2, Game.round);

        PlayUntil(-1);
        Assert.Equal(3, Div.lane.nortecSlots[0][0].power);   // the Camo Skin's night bonus on its Militia
        Assert.False(File.Exists(XenoShyftApp.instance.SaveFilePath));   // the tutorial is not saved
        string dialog = Play.Do("show");
        Assert.Contains("You have completed the tutorial.", dialog);
        Assert.Contains("EXIT TUTORIAL", dialog);

        // Closed, the game plays on past the last step (DONE by the space key) until the base falls: the game over reaches the finished tutorial.
        Play.Do("click " + UI + "VictoryDialog(Clone)/Close");
        for (int i = 0; i < 300 && Game.currentPhase != GamePhase.GAME_OVER; i++)
            Play.Do(DialogBox.dialogBoxes.Any(d => d.name.StartsWith("ConfirmDialog")) ? "click " + UI + "ConfirmDialog(Clone)/Button1" : "key Space", "wait 1");
        Assert.Equal(GamePhase.GAME_OVER, Game.currentPhase);
        AbilityTests.NoFaults();   // neither the finished tutorial nor a third round without its bosses throws
        Assert.Contains("DEFEAT", Play.Do("show"));
        Play.Do("click " + ObjectPath.Of(Object.FindObjectOfType<VictoryDialog>().buttons[0].gameObject), "wait 5");
        Assert.True(Play.Find("MenuCanvas/MainMenu").activeInHierarchy);
        Assert.False(PhotonNetwork.inRoom);
    }

    [Fact]
    public void ATutorialQuitPartwayLeavesTheNextSoloGamesHandPlayable()
    {
        const string Menu = "MenuCanvas/";
        OpenTutorial();
        while (Step < 9) Play.Do("click " + UI + "TutorialPanel(Clone)/Next", "wait 0.2");   // step 9 waits for a card played
        Play.Do("click " + UI + "MenuButton", "wait 0.5", "click " + UI + "InGameOptions/OptionsScreen(Clone)/Quit", "wait 0.5", "click " + UI + "ConfirmDialog(Clone)/Button1", "wait 5");
        Assert.True(Play.Find(Menu + "MainMenu").activeInHierarchy);

        UnityEngine.Purchasing.StoreStandIn.MarkPaid(ExpansionManager.GetByID(ExpansionID.ONSLAUGHT).unibillID);
        SoloGameTests.CreateSoloGame(1, 1);
        SoloGameTests.StartGame();
        Assert.IsNotType<TutorialGame>(Game.instance);
        Assert.All(Div.hand.cards, c => Assert.True(c.view.interactable && c.view.enabled));
        Play.Do("drag " + AbilityTests.PathOf(Div.hand.cards.First(c => c.type == CardType.RESOURCE)) + " " + Table, "wait 0.5");
        Assert.Equal(1, Div.Xenosathem);
        AbilityTests.NoFaults();
    }
}
