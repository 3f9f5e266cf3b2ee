/*
 * Runs a scripted tutorial as an ordered list of TutorialStep entries set in the inspector. On
 * GAME_START it replaces the player's deck and fills the first hive deck with fixed cards, then
 * StartStep applies the current step's text, button visibility and UI layering, subscribes to the
 * step's completion notification, and lets CustomInitStep unlock the card views that step needs.
 * Notify counts that notification and, once the count is reached and SpecialStepConditions accepts
 * the board, calls NextStep; past the last step it sets tutorialComplete and shows a victory
 * dialog. Steps are keyed by index, so the switch cases depend on the order of the steps list.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using TorsaNix.Foundation;

[Serializable]
public class TutorialStep
     {
     /// <summary>
     /// When true, StartStep shows the Next button and disables the game controller, so the step is
     /// read and dismissed rather than played.
     /// </summary>
     public bool skippable = false;
     public bool allowsCombatTimer = false;
     /// <summary>
     /// Notification whose arrivals count toward finishing the step; NONE adds no listener, so such
     /// a step ends only through the Next button.
     /// </summary>
     public Notification completionTrigger = Notification.NONE;
     /// <summary>
     /// Arrivals of completionTrigger needed; with 2, the step can end on the second arrival.
     /// </summary>
     public int triggerCountToComplete = 1;
     /// <summary>
     /// Passed inverted to ShowDoneButton, so the default true keeps the Done button hidden.
     /// </summary>
     public bool hidesDoneButton = true;
     /// <summary>
     /// When false, StartStep sends the in-game UI to the back instead.
     /// </summary>
     public bool bringsUIToFront = false;
     [TextArea(3, 10)]
     public string text;
     [TextArea(3,5)]
     public string standaloneText;
     }

public class TutorialController : MonoBehaviour, IEventListener
    {
    public Text tutorialText;
    public Button btNext;
    public ScrollRect tutorialScroll;
    public List<TutorialStep> steps = new List<TutorialStep>();
    /// <summary>
    /// Index into steps and the key for the CustomInitStep and SpecialStepConditions switches;
    /// reaching steps.Count means the tutorial is finished.
    /// </summary>
    protected int currentStep = 0;
    protected GameController gameController;
    protected InGameUI inGameUI;
    /// <summary>
    /// Option flag named "tutorialComplete"; it is set only when NextStep moves past the last step.
    /// </summary>
    static public readonly Options.BoolParam tutorialComplete = new Options.BoolParam("tutorialComplete", false);
    /// <summary>
    /// Mirrors the panel's last played animation, so SetPanelOpen can skip a request for the state
    /// it is already in.
    /// </summary>
    protected bool panelOpen = false;
    /// <summary>
    /// Arrivals of the current step's trigger so far; StartStep resets it to 0.
    /// </summary>
    protected int currentTriggerCount = 0;
    protected AudioSource voSource;

    /// <summary>
    /// The List indexer throws once currentStep reaches steps.Count, so callers must check the
    /// index first, as Notify does.
    /// </summary>
    protected TutorialStep CurrentStep { get { return steps[currentStep]; } }

    /// <summary>
    /// Second division created at step 42 by SetupNewDivision; the cases for steps 46, 47 and 51
    /// use it, so they rely on step 42 having run first.
    /// </summary>
    private Division weaponsAI;

    #region MonoBehaviourMethods

    /// <summary>
    /// Subscribes only to the three game-wide notifications; each step's own trigger is added later
    /// in StartStep.
    /// </summary>
    void Awake()
        {
        NotificationCenter.AddListener(this, Notification.GAME_START);
        NotificationCenter.AddListener(this, Notification.PHASE_STARTED);
        NotificationCenter.AddListener(this, Notification.GAME_OVER);

        // The static camera mode is turned off so the tutorial starts with the free camera.
        Options.staticCameraMode.Value = false;

        CoreApplication.Instance.AnalyticsManager.TutorialStart();
        }

    void Start()
        {

        // Opens the help panel with its enter animation.
        SetPanelOpen(true);
        }

    public void OnHelpClick()
        {

        SetPanelOpen(!panelOpen);
        }

    /// <summary>
    /// Re-pauses the phase timer on every physics tick; inGameUI is only assigned in
    /// InitializeTutorial, so nothing happens before GAME_START.
    /// </summary>
    void FixedUpdate()
        {
        if (inGameUI)
            inGameUI.PausePhaseTimer();    
        }

    void SetPanelOpen(bool open)
        {
        // Nothing happens while the object is inactive in the hierarchy or the panel is already in
        // the requested state, so an animation is never replayed.
        if (!this.gameObject.activeInHierarchy || panelOpen == open)
            return;

        panelOpen = open;

        if (panelOpen)
            GetComponent<Animation>().Play("GameChatPanelEnter");
        else
            GetComponent<Animation>().Play("GameChatPanelExit");
        }

    public void OnNextClick()
        {

        NextStep();
        }

    /// <summary>
    /// Moves to the next step or finishes the tutorial, and reports each advance to analytics.
    /// </summary>
    void NextStep()
        {
        currentStep++;

        // Finishing sets the completion flag, brings the in-game UI to the front, and creates the
        // victory dialog from the UI/VictoryDialog resource with a tutorial message and an exit
        // button label.
        if (currentStep >= steps.Count)
            {
            tutorialComplete.Value = true;
            inGameUI.BringToFront();

            VictoryDialog victoryDialog = Resources.Load<VictoryDialog>("UI/VictoryDialog");
            victoryDialog = Instantiate<VictoryDialog>(victoryDialog);
            victoryDialog.SetVictory(true);
            victoryDialog.text.text = "You have completed the tutorial.\n\nYou may now play a full game by choosing Online or Solo Play from the New Game menu!\n\nHave fun!";
            victoryDialog.buttons[0].GetComponentInChildren<Text>().text = "EXIT TUTORIAL";
            }
        else
            StartStep();

        // Runs after both branches, so the finishing advance is reported too; the step is
        // formatted to two digits, so step 7 is sent as "07".
        CoreApplication.Instance.AnalyticsManager.TutorialStep(currentStep.ToString("00"), currentStep, true, tutorialComplete);
        }

    /// <summary>
    /// Sets up the step at currentStep and keeps the phase timer paused.
    /// </summary>
    void StartStep()
        {
        // Camera and hover-zoom modes are turned off again at every step.
        Options.staticCameraMode.Value = false;
        Options.hoverZoomMode.Value = false;
        currentTriggerCount = 0;
        TutorialStep step = CurrentStep;

        tutorialText.text = step.text;
        tutorialScroll.verticalNormalizedPosition = 1;
        btNext.gameObject.SetActive(step.skippable);
        // Both the controller component and its control flag follow skippable, so a skippable step
        // blocks board input until Next is pressed.
        gameController.enabled = !step.skippable;
        gameController.ControlEnabled(!step.skippable);

        // Undo history is cleared at the start of each step, so the player cannot undo back into
        // the board state of an earlier step.
        AppController.QueueDelayedAction(() =>
        {
        gameController.ClearUndo();
        },0);

        inGameUI.ShowDoneButton(!step.hidesDoneButton);

        if (step.bringsUIToFront)
            inGameUI.BringToFront();
        else
            inGameUI.SendToBack();
            
        // The listener is removed in Notify when the step completes, so each trigger is only
        // counted while its step is current.
        if (step.completionTrigger != Notification.NONE)
            NotificationCenter.AddListener(this, step.completionTrigger);

        // Runs after the generic setup, so per-step unlocks override the settings made above.
        CustomInitStep();

        inGameUI.PausePhaseTimer();
        }
        
    public void Notify(Notification n, object data)
        {
        // GAME_OVER is only logged; it does not change the step.
        if(n == Notification.GAME_OVER)
            {
            Debug.LogError("Gameover");
            }
        // The GAME_START listener is removed first, so the deck setup in InitializeTutorial runs
        // only once.
        if (n == Notification.GAME_START)
            {
            NotificationCenter.RemoveListener(this, Notification.GAME_START);
            InitializeTutorial();
            StartStep();
            }
        // Every phase start locks all cards in the active hand; the steps that need a hand card
        // unlock it again in CustomInitStep.
        if (n == Notification.PHASE_STARTED)
            {
            foreach(Card c in Division.activeDivision.hand.cards)
                {
                c.view.interactable = false;
                c.view.enabled = false;

                }
            }        
        // This runs after GAME_START handling, so a step whose trigger is GAME_START or
        // PHASE_STARTED counts the same notification. Past the last step there is none.
        if (currentStep < steps.Count && n == CurrentStep.completionTrigger)
            {
            currentTriggerCount++;
            // With triggerCountToComplete 3, the third arrival is the first to reach this check.
            if (currentTriggerCount >= CurrentStep.triggerCountToComplete)
                {
                // If the board check fails, the count stays at or above the target, so each
                // further arrival of the same notification repeats the check.
                if (SpecialStepConditions())
                    {
                    // The listener is removed before NextStep, because StartStep may add the same
                    // notification for the new step, and removing it afterwards would drop that
                    // new subscription.
                    NotificationCenter.RemoveListener(this, CurrentStep.completionTrigger);
                    NextStep();
                    }
                }
            }
        }

    /// <summary>
    /// Per-step unlocks and scripted actions, chosen by step index; a step without a case keeps
    /// whatever locks are already in place. nortecSlots[i][0] is the first card in slot i of the
    /// active division's lane.
    /// </summary>
    void CustomInitStep()
        {
        switch (currentStep)
            {
            case 5:
                // Step 5 unlocks the active division's own view.
                Division.activeDivision.view.Enabled = true;
                Division.activeDivision.view.interactable = true;
                break;
            case 7:
                // Step 7 unlocks the top card of the first item deck.
                Game.itemDecks[0].TopCard.view.Enabled = true;
                Game.itemDecks[0].TopCard.view.interactable = true;
                break;
            case 9:
                // Step 9 unlocks every hand card and locks the item deck and the division view
                // that steps 5 and 7 opened.
                foreach (Card c in Division.activeDivision.hand.cards)
                    {
                    c.view.interactable = true;
                    c.view.enabled = true;
                    }
                Game.itemDecks[0].TopCard.view.interactable = false;
                Game.itemDecks[0].TopCard.view.enabled = false;
                Division.activeDivision.view.enabled = false;
                Division.activeDivision.view.interactable = false;
                break;
            case 13:
                Game.itemDecks[0].TopCard.view.interactable = true;
                Game.itemDecks[0].TopCard.view.Enabled = true;
                break;
            case 14:
                Game.itemDecks[0].TopCard.view.interactable = false;
                Game.itemDecks[0].TopCard.view.enabled = false;
                // Step 14 switches the unlocked deck from item deck 0 to troop deck 3.
                Game.troopDecks[3].TopCard.view.interactable = true;
                Game.troopDecks[3].TopCard.view.Enabled = true;
                break;
            case 15:
                Game.troopDecks[3].TopCard.view.interactable = false;
                Game.troopDecks[3].TopCard.view.enabled = false;

                Game.itemDecks[1].TopCard.view.Enabled = true;
                Game.itemDecks[1].TopCard.view.interactable = true;
                break;
            case 16:
                Game.itemDecks[1].TopCard.view.enabled = false;
                Game.itemDecks[1].TopCard.view.interactable = false;
                break;
            case 17:
                // Step 17 unlocks each Ranger in hand; SpecialStepConditions then expects a Ranger
                // as the first card of slot 0.
                foreach (Card c in Division.activeDivision.hand)
                    {
                    if (c.id == CardID.RANGER)
                        {
                        c.view.interactable = true;
                        c.view.Enabled = true;
                        }
                    }
                break;
            case 18:
                // Step 18 locks the placed Ranger and unlocks the shotgun, which the check expects
                // as that Ranger's first equipment.
                Division.activeDivision.lane.nortecSlots[0][0].view.interactable = false;
                foreach (Card c in Division.activeDivision.hand)
                    {
                    if (c.id == CardID.MKIII_PLASMA_ARC_SHOTGUN)
                        {
                        c.view.interactable = true;
                        c.view.Enabled = true;
                        }
                    }
                break;
            case 19:
                // Step 19 reopens the Ranger but keeps its first equipment locked, and unlocks the
                // Militia for slots 1 and 2.
                Troop troop = Division.activeDivision.lane.nortecSlots[0][0] as Troop;
                troop.view.enabled = true;
                troop.view.interactable = true;
                troop.equipment[0].view.interactable = troop.equipment[0].view.enabled = false;
                foreach (Card c in Division.activeDivision.hand)
                    {
                    if (c.id == CardID.MILITIA)
                        {
                        c.view.interactable = true;
                        c.view.Enabled = true;
                        }
                    }
                break;
            case 20:
                Division.activeDivision.lane.nortecSlots[0][0].view.interactable = Division.activeDivision.lane.nortecSlots[0][0].view.enabled = false;
                Division.activeDivision.lane.nortecSlots[1][0].view.interactable = Division.activeDivision.lane.nortecSlots[1][0].view.enabled = false;
                Division.activeDivision.lane.nortecSlots[2][0].view.interactable = Division.activeDivision.lane.nortecSlots[2][0].view.enabled = false;
                break;
            case 21:
                // Marks the player ready without any input.
                Xenoshyft.Player.Ready = true;
                break;
            case 22:
                Division.activeDivision.lane.nortecSlots[0][0].view.interactable = Division.activeDivision.lane.nortecSlots[0][0].view.enabled = true;
                break;
            case 25:
                foreach (Card c in Division.activeDivision.hand)
                    {
                    if (c.id == CardID.MED_PACK)
                        {
                        c.view.interactable = true;
                        c.view.Enabled = true;
                        }
                    }
                break;
            case 31:
                // Step 31 unlocks the Ranger's first equipment; the check for this step waits for
                // the shotgun to be fully zoomed.
                troop = Division.activeDivision.lane.nortecSlots[0][0] as Troop;
                troop.view.enabled = true;
                troop.equipment[0].view.interactable = troop.equipment[0].view.enabled = true;
                break;
            case 38:
                Division.activeDivision.lane.nortecSlots[0][0].view.interactable = Division.activeDivision.lane.nortecSlots[0][0].view.enabled = true;
                Division.activeDivision.lane.nortecSlots[1][0].view.interactable = Division.activeDivision.lane.nortecSlots[1][0].view.enabled = true;
                break;
            case 42:
                // Step 42 brings in the second division and its cards.
                SetupNewDivision();
                break;
            case 43:
                Game.itemDecks[3].TopCard.view.interactable = true;
                Game.itemDecks[3].TopCard.view.enabled = true;
                break;
            case 44:
                Game.itemDecks[3].TopCard.view.interactable = false;
                Game.itemDecks[3].TopCard.view.enabled = false;
                break;
            case 45:
                foreach (Card c in Division.activeDivision.hand)
                    {
                    if (c.id == CardID.MILITIA)
                        {
                        c.view.interactable = true;
                        c.view.Enabled = true;
                        }
                    }
                break;
            case 46:
                Division.activeDivision.lane.nortecSlots[0][0].view.interactable = false;
                Division.activeDivision.lane.nortecSlots[0][0].view.enabled = false;
                Division.activeDivision.lane.nortecSlots[1][0].view.interactable = false;
                Division.activeDivision.lane.nortecSlots[1][0].view.enabled = false;

                // Step 46 plays the second division's cards for it: two rifles onto the active
                // lane's slots 0 and 1, then Militia into its own slots 1 and 0. Each search
                // starts again over weaponsAI.hand and takes the first card with the wanted id.
                Card toPlay = null;
                foreach (Card c in weaponsAI.hand)
                    if (c.id == CardID.MKII_SPARK_JUMPER_ASSAULT_RIFLE)
                        {
                        toPlay = c;
                        break;
                        }
                toPlay.Play(Division.activeDivision.lane.nortecSlots[0]);

                foreach (Card c in weaponsAI.hand)
                    if (c.id == CardID.MKII_SPARK_JUMPER_ASSAULT_RIFLE)
                        {
                        toPlay = c;
                        break;
                        }
                toPlay.Play(Division.activeDivision.lane.nortecSlots[1]);

                foreach (Card c in weaponsAI.hand)
                    if (c.id == CardID.MILITIA)
                        {
                        toPlay = c;
                        break;
                        }
                toPlay.Play(weaponsAI.lane.nortecSlots[1]);
                toPlay.view.interactable = toPlay.view.enabled = false;

                foreach (Card c in weaponsAI.hand)
                    if (c.id == CardID.MILITIA)
                        {
                        toPlay = c;
                        break;
                        }
                toPlay.Play(weaponsAI.lane.nortecSlots[0]);
                break;
            case 47:
                foreach (Card c in Division.activeDivision.hand)
                    {
                    if (c.id == CardID.TSP_LIFEGUARD_ARMOR)
                        {
                        c.view.Enabled = true;
                        c.view.interactable = true;
                        }
                    }
                break;
            case 49:
                // Unlocks only the first Med Pack found, unlike the loop for step 25, which
                // unlocks all of them.
                foreach (Card c in Division.activeDivision.hand)
                    {
                    if (c.id == CardID.MED_PACK)
                        {
                        c.view.interactable = true;
                        c.view.Enabled = true;
                        break;
                        }
                    }
                break;
            case 51:
                // Step 51 removes the second division, switches views, and sets damage equal to hp
                // for every card in the hive lane and in every nortec slot of the current
                // division.
                weaponsAI.RemoveFromGame();
                gameController.SwitchViews();
                DivisionLane actDivLane = Game.instance.CurrentDivision.lane;

                foreach (Card c in actDivLane.hiveLane.cards)
                    {
                    c.damage = c.hp;
                    }

                actDivLane = Game.instance.CurrentDivision.lane;

                foreach (LaneSlot slot in actDivLane.nortecSlots)
                    {
                    foreach (Card c in slot.cards)
                        {
                        c.damage = c.hp;
                        }
                    }
                Xenoshyft.Player.Ready = true;
                break;
            case 52:
                    Xenoshyft.Player.Ready = true;
                    // Step 52 moves to round 2 and adds a Night card to the weather deck, then
                    // announces WEATHER_CHANGED to all clients with the current weather as an int.
                    Game.round = 2;

                    string cardPath = Card.PathForID(CardID.NIGHT);
                    GameObject o = PhotonNetwork.InstantiateSceneObject(cardPath,
                                                                        Vector3.zero,
                                                                        Quaternion.identity,
                                                                        0,
                                                                        null);

                    Game.weatherDeck.AddCard(o.GetComponent<Card>());
                    Debug.Log(Game.currentWeather);
                    NotificationCenter.NetAnnounce(Notification.WEATHER_CHANGED, (int)Game.currentWeather, PhotonTargets.All);

                foreach (Card c in Division.activeDivision.hand)
                    {
                    if (c.id == CardID.XENOSATHEM)
                        {
                        c.view.Enabled = true;
                        c.view.interactable = true;
                        }
                    }

                // Unlocks the top card of item deck 4 together with each Xenosathem in hand.
                DashboardDeck dashboardDeck = Game.itemDecks[4];
                Card topItem = dashboardDeck.TopCard;

                topItem.view.Enabled = true;
                topItem.view.interactable = true;
                break;
            case 55:
                foreach (Card c in Division.activeDivision.hand)
                    {
                    if (c.id == CardID.MILITIA)
                        {
                        c.view.interactable = true;
                        c.view.Enabled = true;
                        }
                    }
                break;
            case 56:
                // Step 56 locks the first card of slot 0 and its first equipment, and step 57
                // unlocks both again.
                Division.activeDivision.lane.nortecSlots[0][0].view.interactable = false;
                Division.activeDivision.lane.nortecSlots[0][0].view.enabled = false;
                Division.activeDivision.lane.nortecSlots[0][0].equipment[0].view.interactable = false;
                Division.activeDivision.lane.nortecSlots[0][0].equipment[0].view.enabled = false;
                break;
            case 57:
                Division.activeDivision.lane.nortecSlots[0][0].view.interactable = true;
                Division.activeDivision.lane.nortecSlots[0][0].view.enabled = true;
                Division.activeDivision.lane.nortecSlots[0][0].equipment[0].view.interactable = true;
                Division.activeDivision.lane.nortecSlots[0][0].equipment[0].view.enabled = true;
                break;
            }
        }
    /// <summary>
    /// Board checks that must also pass before a step's trigger completes it; the result starts
    /// true, so a step without a case completes on its trigger count alone.
    /// </summary>
    bool SpecialStepConditions()
        {
        bool stepIsComplete = true;
        Card c;
        Troop troop;
        switch (currentStep)
            {
            case 9:
                foreach (Card card in Division.activeDivision.hand)
                    {
                    if (card.type == CardType.RESOURCE)
                        {
                        stepIsComplete = false;
                        break;
                        }
                    }
                break;
            case 12:
                // Passes only once the game camera's y position is at or below 250.
                stepIsComplete = gameController.gameCamera.transform.position.y <= 250;
                break;
            case 17:
                c = Division.activeDivision.lane.nortecSlots[0][0];
                // !c uses Unity's object test, so an empty slot or a destroyed card both fail the
                // check.
                if (!c || c.id != CardID.RANGER)
                    {
                    stepIsComplete = false;
                    }
                break;
            case 18:
                c = (Division.activeDivision.lane.nortecSlots[0][0]);
                if (!c || c.id != CardID.RANGER)
                    {
                    stepIsComplete = false;
                    }
                else
                    {
                    troop = c as Troop;
                    if (troop.equipment.Count <= 0 || troop.equipment[0].id != CardID.MKIII_PLASMA_ARC_SHOTGUN)
                        {
                        stepIsComplete = false;
                        }
                    }
                break;
            case 19:
                // All three slots are checked, and any one that fails is enough to keep the step
                // open: the expected cards are a Ranger, then a Militia, then a Militia.
                c = Division.activeDivision.lane.nortecSlots[0][0];
                if (!c || c.id != CardID.RANGER)
                    {
                    stepIsComplete = false;
                    }
                c = Division.activeDivision.lane.nortecSlots[1][0];
                if (!c || c.id != CardID.MILITIA)
                    {
                    stepIsComplete = false;
                    }
                c = Division.activeDivision.lane.nortecSlots[2][0];
                if (!c || c.id != CardID.MILITIA)
                    {
                    stepIsComplete = false;
                    }
                break;
            case 22:
                // Passes only in the FIGHT part of the combat phase; steps 27, 35 and 48 wait for
                // the DAMAGE and REACTION parts in the same way.
                if (Game.currentPhase != GamePhase.COMBAT ||
                    Game.combatPhase != CombatPhase.FIGHT)
                    stepIsComplete = false;

                break;
            case 27:
                if (Game.currentPhase != GamePhase.COMBAT ||
                (Game.combatPhase != CombatPhase.DAMAGE))
                    {
                    stepIsComplete = false;
                    }
                break;
            case 31:
                if (!GameController.fullyZoomedCard || GameController.fullyZoomedCard.Card.id != CardID.MKIII_PLASMA_ARC_SHOTGUN)
                    {
                    stepIsComplete = false;
                    }
                break;
            case 35:
                if (Game.currentPhase != GamePhase.COMBAT ||
                   (Game.combatPhase != CombatPhase.REACTION))
                    {
                    stepIsComplete = false;
                    }
                break;
            case 38:
                if (!Division.activeDivision.lane.hiveLane[0] || Division.activeDivision.lane.hiveLane[0].id != CardID.GATHERER)
                    stepIsComplete = false;
                break;
            case 45:
                c = Division.activeDivision.lane.nortecSlots[0][0];
                if (!c || c.id != CardID.MILITIA)
                    {
                    stepIsComplete = false;
                    }
                c = Division.activeDivision.lane.nortecSlots[1][0];
                if (!c || c.id != CardID.MILITIA)
                    {
                    stepIsComplete = false;
                    }
                break;
            case 47:
                bool hasArmor = false;
                // Looks for the armor among all the cards in the second division's slot 0, not
                // only the first one.
                foreach (Card slotCard in weaponsAI.lane.nortecSlots[0].cards)
                    {
                    if (slotCard && slotCard.id == CardID.TSP_LIFEGUARD_ARMOR)
                        {
                        hasArmor = true;
                        }
                    }
                stepIsComplete = hasArmor;
                break;
            case 48:
                stepIsComplete = (Game.currentPhase == GamePhase.COMBAT && Game.combatPhase == CombatPhase.REACTION);
                break;
            case 55:
                c = Division.activeDivision.lane.nortecSlots[0][0];

                // Returns early because c is dereferenced below; the step then needs Camo Skin as
                // the Militia's first equipment.
                if (!c || c.id != CardID.MILITIA)
                    return false;

                if (c.equipment.Count == 0)
                    stepIsComplete = false;
                else
                    {
                    if ((c.equipment[0].id != CardID.ATN_CAMO_SKIN))
                        {
                        stepIsComplete = false;
                        }
                    }

                break;
            default:
                break;
            }
        return stepIsComplete;
        }

    /// <summary>
    /// Caches the controller and UI, locks every card view in the scene, and replaces the active
    /// division's deck with a fixed set: 5 Militia, 9 Xenosathem and 3 Med Packs, 17 cards in all.
    /// It also adds 16 ids to the first hive deck.
    /// </summary>
    void InitializeTutorial()
        {
        gameController = GameController.instance;
        // Subscribing here is why OnDestroy checks gameController before unsubscribing.
        gameController.OnQuit += OnQuit;
        inGameUI = gameController.inGameUI;

        foreach (CardView view in FindObjectsOfType<CardView>())
            {
            view.interactable = false;
            view.enabled = false;
            }

        GameObject cardObject;
        Card card;
        // Removes top cards until TopCard is null or destroyed, which leaves the deck empty.
        while((card = Division.activeDivision.deck.TopCard))
            {
            Division.activeDivision.deck.RemoveCard(card);
            card.RemoveFromGame();
            }

        for (int i = 0; i < 1; i++)
            {
            cardObject = PhotonNetwork.InstantiateSceneObject(Card.PathForID(CardID.MILITIA), Vector3.zero, Quaternion.identity, 0, null);
            card = cardObject.GetComponent<Card>();
            card.wave = 1;
            Division.activeDivision.deck.AddCard(card);
            }
        for(int i = 0; i < 3; i++)
            {
            cardObject = PhotonNetwork.InstantiateSceneObject(Card.PathForID(CardID.XENOSATHEM), Vector3.zero, Quaternion.identity, 0, null);
            card = cardObject.GetComponent<Card>();
            card.wave = 1;
            Division.activeDivision.deck.AddCard(card);
            }
        for (int i = 0; i < 1; i++)
            {
            cardObject = PhotonNetwork.InstantiateSceneObject(Card.PathForID(CardID.MED_PACK), Vector3.zero, Quaternion.identity, 0, null);
            card = cardObject.GetComponent<Card>();
            card.wave = 1;
            Division.activeDivision.deck.AddCard(card);
            }
        for(int i =0; i < 2; i++)
            {
            cardObject = PhotonNetwork.InstantiateSceneObject(Card.PathForID(CardID.MILITIA), Vector3.zero, Quaternion.identity, 0, null);
            card = cardObject.GetComponent<Card>();
            card.wave = 1;
            Division.activeDivision.deck.AddCard(card);
            }
        for (int i = 0; i < 2; i++)
            {
            cardObject = PhotonNetwork.InstantiateSceneObject(Card.PathForID(CardID.MED_PACK), Vector3.zero, Quaternion.identity, 0, null);
            card = cardObject.GetComponent<Card>();
            card.wave = 1;
            Division.activeDivision.deck.AddCard(card);
            }
        for (int i = 0; i < 2; i++)
            {
            cardObject = PhotonNetwork.InstantiateSceneObject(Card.PathForID(CardID.XENOSATHEM), Vector3.zero, Quaternion.identity, 0, null);
            card = cardObject.GetComponent<Card>();
            card.wave = 1;
            Division.activeDivision.deck.AddCard(card);
            }
        // These four Xenosathem are the only cards here whose wave is not set to 1.
        for (int i = 0; i < 4; i++)
            {
            cardObject = PhotonNetwork.InstantiateSceneObject(Card.PathForID(CardID.XENOSATHEM), Vector3.zero, Quaternion.identity, 0, null);
            card = cardObject.GetComponent<Card>();
            Division.activeDivision.deck.AddCard(card);
            }
        for (int i = 0; i < 2; i++)
            {
            cardObject = PhotonNetwork.InstantiateSceneObject(Card.PathForID(CardID.MILITIA), Vector3.zero, Quaternion.identity, 0, null);
            card = cardObject.GetComponent<Card>();
            card.wave = 1;
            Division.activeDivision.deck.AddCard(card);
            }

        // Fills the first hive deck with 4 Corpse Hounds, 8 Swarmers, 1 Overseer, 1 Smoker and 2
        // Gatherers.
        for(int i = 0; i < 4; i++)
            Game.hiveDecks[0].AddCardID(CardID.CORPSE_HOUND);

        for(int i = 0; i < 8; i++)
            Game.hiveDecks[0].AddCardID(CardID.SWARMER);

        for(int i = 0; i < 1; i++)
            Game.hiveDecks[0].AddCardID(CardID.OVERSEER);

        for(int i = 0; i < 1; i++)
            Game.hiveDecks[0].AddCardID(CardID.SMOKER);

        for(int i = 0; i < 2; i++)
            Game.hiveDecks[0].AddCardID(CardID.GATHERER);
        }

    /// <summary>
    /// Creates the Weapons Research division as a scene object, with the instantiation data holding
    /// 1, and runs the controller's division ordering and board setup. It then gives the division a
    /// fixed six-card deck: 2 Xenosathem, 2 Militia and 2 rifles, then calls DrawTo6. These two
    /// rifles and two Militia are the cards that step 46 plays from its hand.
    /// </summary>
    void SetupNewDivision()
        {
        object[] data = new object[1];
        data[0] = 1;
        weaponsAI = (PhotonNetwork.InstantiateSceneObject("Cards/Divisions/"+CardID.WEAPONS_RESEARCH.ToString(),
                                                            Vector3.zero,
                                                            Quaternion.identity,
                                                            0,
                                                            data)).GetComponent<Division>();
        weaponsAI.SetupGame(CardID.MILITIA, true);
            
        GameController.instance.OrderDivisions();
        GameController.instance.SetupBoard();

        inGameUI.InitDivisionPanels();
        TutorialGame.OrderDivisionsForCombat(1);

        Card card;
        while ((card = weaponsAI.deck.TopCard))
            {
            weaponsAI.deck.RemoveCard(card);
            card.RemoveFromGame();
            }
        GameObject cardObject;
        for (int i = 0; i < 2; i++)
            {
            cardObject = PhotonNetwork.InstantiateSceneObject(Card.PathForID(CardID.XENOSATHEM), Vector3.zero, Quaternion.identity, 0, null);
            card = cardObject.GetComponent<Card>();
            weaponsAI.deck.AddCard(card);
            }
        for(int i = 0; i < 2; i++)
            {
            cardObject = PhotonNetwork.InstantiateSceneObject(Card.PathForID(CardID.MILITIA), Vector3.zero, Quaternion.identity, 0, null);
            card = cardObject.GetComponent<Card>();
            card.wave = 1;
            weaponsAI.deck.AddCard(card);
            }
        for(int i = 0; i < 2; i++)
            {
            cardObject = PhotonNetwork.InstantiateSceneObject(Card.PathForID(CardID.MKII_SPARK_JUMPER_ASSAULT_RIFLE), Vector3.zero, Quaternion.identity, 0, null);
            card = cardObject.GetComponent<Card>();
            card.wave = 1;
            weaponsAI.deck.AddCard(card);
            }
        weaponsAI.DrawTo6();
        }

    /// <summary>
    /// The notifications stop here, so they never reach this tutorial from a later game.
    /// gameController is only set on GAME_START, so there is nothing to unsubscribe if the object
    /// is destroyed first.
    /// </summary>
    void OnDestroy()
        {
        NotificationCenter.RemoveListener(this);
        if (gameController)
            gameController.OnQuit -= OnQuit;
        }

    void OnQuit()
        {
        // Reports the current step to analytics with false in the flag that NextStep passes as
        // true.
        CoreApplication.Instance.AnalyticsManager.TutorialStep(currentStep.ToString("00"), currentStep, false, tutorialComplete);
        }
    #endregion

    }
