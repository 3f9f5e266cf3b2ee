/*
 * Runs the in-game HUD. Every FixedUpdate it reads wave, round, base HP, phase and the active
 * division's hand, deck and trash counts from the Game and GameController statics, and rewrites
 * the labels and button visibility. The Done button is the central control: its text and pulse
 * color follow targeting, readiness, combat and optional-resolution state. During combat a
 * three-second timer coroutine sets Player.Ready unless a click or a pending choice pauses it.
 * Notify handles card-zoom and phase-start notifications: it rebuilds the zoomed card's action and
 * next/prev buttons, or resets the timer. Optional-resolution questions take over the help panel
 * and answer buttons and move the canvas closer until answered, and the file also handles chat
 * toggling, the options menu and the division panel fade.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using Xenoshyft;

public class InGameUI : MonoBehaviour, IEventListener
{
    /// <summary>
    /// Assigned in Awake, so it refers to the most recently awakened HUD.
    /// </summary>
    public static InGameUI instance;
    public Canvas canvas;
    public CanvasScaler scaler;
    public InGameOptions optionsMenu;
    public Image overlay;
    public Image overlay2;
    public ChatPanel chatPanel;

    public Text waveLabel;
    public Text roundLabel;

    public TextMeshProUGUI phaseLabel;
    public Text baseHPLabel;

    public Text doneButtonText;
    public Text viewButtonText;
    public Slider fightSlider;
    public Text handLabel;
    public Text deckLabel;
    public Text trashLabel;
    public Text playerNameLabel;
    public Image targetHelpPanel;

    public GameObject optionalPanel;
    public Text[] answerTexts;
    public Text numeric;
    /// <summary>
    /// Refreshed from the pending question on every OptionalResolution call. DidClickOptionalButton
    /// reads it to decide whether a button index is the answer itself or a minus/plus/OK control.
    /// </summary>
    bool numericResolution;
    public Text[] numericAnswerTexts;
    /// <summary>
    /// Keeps its value between questions. Each OptionalResolution call passes it through
    /// UpdateNumericResolution and displays whatever that returns.
    /// </summary>
    int optionalNumber = 1;

    public Text targetHelpText;
    public Image chatIcon;
    public Button doneButton;
    public Button viewButton;
    public Button cycleViewButton;
    public Button undoButton;
    public GameObject nextButton;
    public GameObject prevButton;
    public AudioClip chatSound;

    [Header("Current Division")]
    Transform activeDivisionPanel;
    public Image activeDivisionIcon;
    public Image[] abilityTokens;
    Button activeDivisionButton;

    public DivisionPanel[] divisionPanels;
    public CanvasGroup divisionPanelsCanvasGroup;

    public GameObject actionButton;
    public Text actionButtonText;

    UnityEngine.UI.GraphicRaycaster _raycaster;
    /// <summary>
    /// Fetched lazily on first use and cached in _raycaster.
    /// </summary>
    public UnityEngine.UI.GraphicRaycaster raycaster
    {
        get
        {
            if (!_raycaster) _raycaster = GetComponent<UnityEngine.UI.GraphicRaycaster>();
            return _raycaster;
        }
    }

    /// <summary>
    /// Cleared and refilled on every IsOverUI call rather than allocated each time.
    /// </summary>
    List<UnityEngine.EventSystems.RaycastResult> raycastResults = new List<UnityEngine.EventSystems.RaycastResult>();

    // game data shortcuts
    Game game;
    GameController gameController;

    public Color greenColor = new Color(0.0f, 1.0f, 0.0f, 0.7f);
    public Color redColor = new Color(1.0f, 0.0f, 0.0f, 0.7f);

    /// <summary>
    /// Taken from the button's ColorBlock in Awake, before the block's normal color is set to
    /// white, so DoneButtonPulse and PulseButton(false) still have the designed color to lerp from
    /// and restore.
    /// </summary>
    Color originalDoneColor;
    /// <summary>
    /// The color DoneButtonPulse lerps toward. FixedUpdate sets it red for a cancel action and
    /// green for confirm/done.
    /// </summary>
    Color pulseColor = new Color(0.0f, 1.0f, 0.0f, 1.0f);
    /// <summary>
    /// Debounce for DidClickDone, cleared by the delayed action it queues.
    /// </summary>
    bool clickedDone;

    /// <summary>
    /// Set when the chat input finishes editing. The Return handler in Update checks it so the same
    /// Return press that submitted a message does not refocus the field.
    /// </summary>
    bool endedChatInput;
    /// <summary>
    /// Holds the running PhaseTimer. PhaseTimer nulls it only when it pauses itself, so after a
    /// finished countdown it stays non-null and CombatUpdate starts no second timer until Notify
    /// clears it on the next phase.
    /// </summary>
    Coroutine phaseTimer;
    /// <summary>
    /// Set by a click, by CombatUpdate when auto-skip is off, or by PhaseTimer; cleared only in
    /// Notify on a phase start.
    /// </summary>
    bool paused;

    const float PHASE_WAIT_TIME = 3.0f;

    IEnumerator doneButtonPulse;

    /// <summary>
    /// True while an optional-resolution question is shown, so BringToFront runs only on the first
    /// frame of each question.
    /// </summary>
    bool optionalMode;
    /// <summary>
    /// Used as canvas.planeDistance: the canvas sits at the far distance normally and at the close
    /// one while a question or the options menu is up.
    /// </summary>
    const float farPlaneDistance = 75;
    const float closePlaneDistance = 50;

    /// <summary>
    /// Set only through ShowDoneButton. FixedUpdate folds it into every SetActive on the Done
    /// button so the per-frame refresh does not bring the button back.
    /// </summary>
    protected bool doneButtonHidden;

    void Awake()
    {
        instance = this;

        // These references are cached before InitDivisionPanels, which reads gameController.
        game = Game.instance;
        gameController = GameController.instance;

        InitDivisionPanels();

        if (chatPanel)
        {
            chatPanel.OnNewMessage += OnNewMessage;
        }
        optionalPanel.SetActive(false);
        canvas.enabled = false;
        optionsMenu.gameObject.SetActive(false);
        actionButton.SetActive(false);
        nextButton.SetActive(false);
        prevButton.SetActive(false);

        // Setting the tint's normal color to white leaves the button's state tint neutral, so the
        // image color written by the pulse coroutine is what shows.
        originalDoneColor = doneButton.colors.normalColor;
        ColorBlock colors = doneButton.colors;
        colors.normalColor = Color.white;
        doneButton.colors = colors;

        fightSlider.gameObject.SetActive(false);

        if (activeDivisionIcon)
        {
            activeDivisionButton = activeDivisionIcon.GetComponent<Button>();
            activeDivisionPanel = activeDivisionIcon.rectTransform.parent;
        }

        // Fixes the order of the bottom controls whenever an undo button exists: undo first, then
        // view, cycle view, fight slider, and Done last.
        if (undoButton)
        {
            undoButton.transform.SetSiblingIndex(0);
            viewButton.transform.SetSiblingIndex(1);
            if (cycleViewButton)
            {
                cycleViewButton.transform.SetSiblingIndex(2);
            }
            fightSlider.transform.SetSiblingIndex(3);
            doneButton.transform.SetSiblingIndex(4);
        }
        // These three notifications are dispatched in Notify.
        NotificationCenter.AddListener(this, Notification.CARD_ZOOMED);
        NotificationCenter.AddListener(this, Notification.PHASE_STARTED);
        NotificationCenter.AddListener(this, Notification.COMBAT_PHASE_STARTED);

        if (chatPanel)
            chatPanel.chatInput.onEndEdit.AddListener((s) =>
            {
                endedChatInput = true;
            });
    }

    void Update()
    {
        // Any left-click release while not ready pauses a running combat timer. PausePhaseTimer
        // does nothing if no timer runs.
        if (Input.GetMouseButtonUp(0) && !Player.Ready)
        {
            PausePhaseTimer();
        }
        // Space acts as the Done button only while chat is closed, so typing a space in chat does
        // not end the phase.
        if (!chatOpen && Input.GetKeyUp(KeyCode.Space) && !Player.Ready)
        {
            DidClickDone();
        }
        // Return opens chat if closed and focuses the input, except on the press that just ended
        // an edit.
        if (Input.GetKeyDown(KeyCode.Return))
        {
            if (!chatOpen)
            {
                chatPanel.GetComponent<Animation>().Play("GameChatPanelEnter");
                chatOpen = true;
            }
            if (!endedChatInput)
            {
                chatPanel.chatInput.Select();
                chatPanel.chatInput.ActivateInputField();
            }
            endedChatInput = false;
        }
        // Escape backs out one layer at a time: first chat, then the options menu, and only when
        // neither is open does it open the menu.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (chatOpen)
            {
                chatPanel.GetComponent<Animation>().Play("GameChatPanelExit");
                chatOpen = false;
            }
            else if (optionsMenu.gameObject.activeInHierarchy)
            {
                optionsMenu.Close();
            }
            else
            {
                OnMenuClick();
            }
        }

        activeDivisionPanel.gameObject.SetActive(!overlay.isActiveAndEnabled && !overlay2.isActiveAndEnabled);
    }

    void FixedUpdate()
    {
        waveLabel.text = "Wave " + Game.wave + "/3";
        roundLabel.text = "Round " + Game.round + "/9";
        baseHPLabel.text = Game.baseHP.ToString();

        // The label is rebuilt from scratch each step; the branches below append a second line.
        phaseLabel.text = game.PhaseName.ToUpper();
        if (Game.currentPhase == GamePhase.ACQUIRE || Game.currentPhase == GamePhase.DRAW)
        {
            // Appends a TextMeshPro sprite tag followed by the active division's Xenosathem value.
            phaseLabel.text += "\n<sprite name=\"Ore\">" + Division.activeDivision.Xenosathem;
            viewButton.gameObject.SetActive(true);
        }
        else if (Game.currentPhase == GamePhase.WRAP_UP)
        {
            viewButton.gameObject.SetActive(true);
        }
        else
        {
            viewButton.gameObject.SetActive(false);
        }

        if (cycleViewButton)
        {
            cycleViewButton.gameObject.SetActive(!GameController.browsingMode && Options.staticCameraMode.Value);
        }

        if (activeDivisionIcon)
        {
            Division div = Division.activeDivision;
            // Token i is shown only when ability slot i holds an ability that is exhausted. With 2
            // abilities and 3 tokens, tokens 0 and 1 follow their abilities and the second loop
            // hides token 2.
            for (int i = 0; i < div.activeAbilities.Length; i++)
            {
                if (i >= abilityTokens.Length) break;
                if (div.activeAbilities[i] && div.activeAbilities[i].Exhausted)
                {
                    abilityTokens[i].enabled = true;
                }
                else
                {
                    abilityTokens[i].enabled = false;
                }
            }
            for (int i = div.activeAbilities.Length; i < abilityTokens.Length; i++)
            {
                abilityTokens[i].enabled = false;
            }
        }

        if (undoButton)
        {
            // Undo is offered only during ACQUIRE and DEPLOY before the player is ready, and is
            // greyed out when GameController reports nothing to undo.
            if ((Game.currentPhase == GamePhase.ACQUIRE || Game.currentPhase == GamePhase.DEPLOY) && !Player.Ready)
            {
                undoButton.gameObject.SetActive(true);
                undoButton.interactable = gameController.CanUndo;
            }
            else
            {
                undoButton.gameObject.SetActive(false);
            }
        }

        if (Game.currentPhase == GamePhase.COMBAT)
        {
            phaseLabel.text += "\n" + game.CurrentDivision.title.ToUpper() + " - " + game.CombatPhaseName.ToUpper();
        }

        // Multiplayer shows the controlling player's name; solo play shows the division title
        // instead.
        if (!Game.soloPlay)
        {
            playerNameLabel.text = gameController.activeDivision.controller.name;
        }
        else
        {
            playerNameLabel.text = Division.activeDivision.title;
        }
        handLabel.text = gameController.activeDivision.hand.Count.ToString();
        deckLabel.text = gameController.activeDivision.deck.Count.ToString();
        trashLabel.text = gameController.activeDivision.deck.trash.Count.ToString();

        // A pending optional resolution takes over the frame. The early return skips the Done
        // logic, the pulse stop, browsing mode and popup positioning; OptionalResolution positions
        // the popup itself.
        if (GameController.optionalResolution)
        {
            OptionalResolution();
            return;
        }
        else
        {
            // show/hide the Done button
            Ability ta = GameController.targetingAbility;
            // While an ability is choosing targets, the help panel shows its prompt. This branch
            // recolors the pulse but does not start or stop it.
            if (ta)
            {
                targetHelpPanel.gameObject.SetActive(true);
                targetHelpText.text = ta.targettingText;
                if (ta.mandatory)
                {
                    doneButton.gameObject.SetActive(false);
                }
                else
                {
                    doneButton.gameObject.SetActive(!doneButtonHidden);
                }

                // Abilities without optional targets offer only a red CANCEL; those with optional
                // targets offer a green CONFIRM.
                if (!ta.optionalTargets)
                {
                    pulseColor = redColor;
                    doneButtonText.text = "CANCEL";
                }
                else
                {
                    pulseColor = greenColor;
                    doneButtonText.text = "CONFIRM";
                }
            }
            else
            {
                targetHelpPanel.gameObject.SetActive(false);
                doneButton.gameObject.SetActive(!doneButtonHidden);
                // Once ready, the same button lets the player withdraw readiness, shown as a
                // steady CANCEL with the pulse stopped. GAME_OVER is excluded, so it keeps DONE.
                if (Player.Ready && Game.currentPhase != GamePhase.GAME_OVER)
                {
                    doneButtonText.text = "CANCEL";
                    PulseButton(false);
                }
                else
                {
                    pulseColor = greenColor;
                    PulseButton(true);
                    doneButtonText.text = "DONE";

                    if (Game.currentPhase == GamePhase.COMBAT)
                    {
                        CombatUpdate();
                    }
                }
            }
        }

        // A non-interactable Done button loses its pulse and takes the disabled tint.
        if (!doneButton.interactable && doneButtonPulse != null)
        {
            StopCoroutine(doneButtonPulse);
            doneButtonPulse = null;
            doneButton.image.color = doneButton.colors.disabledColor;
        }

        // Browsing mode overrides everything above: the view button becomes CLOSE and Done and
        // Undo are hidden.
        if (GameController.browsingMode)
        {
            viewButtonText.text = "CLOSE";
            viewButton.gameObject.SetActive(true);
            doneButton.gameObject.SetActive(false);
            if (undoButton)
            {
                undoButton.gameObject.SetActive(false);
            }
        }
        else
        {
            viewButtonText.text = "SWITCH VIEWS";
            // Kept hidden while a mandatory targeting ability is up, as set above.
            doneButton.gameObject.SetActive(!doneButtonHidden && !(GameController.targetingAbility && GameController.targetingAbility.mandatory));
        }

        PositionRuleExplanationPopup();
    }

    public bool IsOverUI(Vector2 position)
    {
        // Overlays are checked with a physics raycast first, since a hit on their colliders counts
        // as UI; otherwise the answer comes from the canvas GraphicRaycaster hitting any graphic
        // at that position.
        if (overlay.isActiveAndEnabled || overlay2.isActiveAndEnabled)
        {
            Ray ray = gameController.gameCamera.Camera.ScreenPointToRay(position);
            RaycastHit hit;
            if (UnityEngine.Physics.Raycast(ray, out hit))
            {
                if (hit.collider.gameObject == overlay.gameObject)
                {
                    return true;
                }
                if (hit.collider.gameObject == overlay2.gameObject)
                {
                    return true;
                }
            }
        }

        PointerEventData data = new PointerEventData(EventSystem.current);
        data.position = position;
        raycastResults.Clear();
        raycaster.Raycast(data, raycastResults);

        return raycastResults.Count > 0;
    }

    void CombatUpdate()
    {
        // With auto-skip off, every combat frame forces the paused state and hides the slider, so
        // no timer ever runs.
        if (!Options.autoSkipCombat.Value)
        {
            PausePhaseTimer();
            fightSlider.gameObject.SetActive(false);
            paused = true;
        }

        // When paused, Done means continue. It reads FIGHT! only in the reaction step with more
        // than one card in combat and a current division controlled by the local player; the
        // tutorial always reads DONE.
        if (paused)
        {
            // if playing the tutorial, combat is paused automatically, and they need to be able to continue the game somehow
            if (Game.gameStartMode == GameStartMode.TUTORIAL)
            {
                doneButtonText.text = "DONE";
            }
            else if (Game.combatPhase == CombatPhase.REACTION && Game.CardsInCombat.Count > 1 && Game.instance.CurrentDivision.controller && Game.instance.CurrentDivision.controller.IsMe)
            {
                doneButtonText.text = "FIGHT!";
            }
            else
            {
                doneButtonText.text = "DONE";
            }
        }
        else
        {
            // with a revealed enemy, the timer only starts while its reveal effect is running
            if (Game.combatPhase == CombatPhase.INITIATIVE && Game.revealedEnemy)
            {
                if (!Game.revealedEnemy.HasRevealFX || Game.revealedEnemy.revealCanceled)
                {
                    return;
                }
            }

            if (Game.combatPhase == CombatPhase.ADVANCEMENT || Game.combatPhase == CombatPhase.WRAP_UP)
            {
                // no timer here
                return;
            }

            // While the timer is eligible, Done reads PAUSE; a click then goes through
            // PausePhaseTimer rather than ending the phase.
            doneButtonText.text = "PAUSE";
            if(phaseTimer == null )
            {
                phaseTimer = StartCoroutine(PhaseTimer());
            }
        }
    }

    /// <summary>
    /// Fills the fight slider over PHASE_WAIT_TIME, then marks the player ready. After 1.5 s of
    /// frames the value is 1.5 / 3 = 0.5.
    /// </summary>
    IEnumerator PhaseTimer()
    {
        float time = 0;
        fightSlider.value = 0;
        fightSlider.gameObject.SetActive(true);
        while (time < PHASE_WAIT_TIME)
        {
            time += Time.deltaTime;
            fightSlider.value = time / PHASE_WAIT_TIME;
            yield return null;

            // if the player targeting, then pause it
            if (GameController.targetingAbility || GameController.optionalResolution || GameController.triggeredAbilities.Count > 0)
            {
                paused = true;
                phaseTimer = null;
                fightSlider.gameObject.SetActive(false);
                yield break;
            }
        }
        fightSlider.value = 1;
        // Completion only sets readiness; phaseTimer keeps its handle until Notify resets it.
        Player.Ready = true;
    }

    /// <summary>
    /// Returns true only when it actually stopped a running, unpaused timer, and it also withdraws
    /// readiness. DidClickDone uses the result to treat that click as a pause instead of Done.
    /// </summary>
    public bool PausePhaseTimer()
    {
        if ( !paused && phaseTimer != null )
        {
            paused = true;
            StopCoroutine(phaseTimer);
            phaseTimer = null;
            Player.Ready = false;
            return true;
        }
        return false;
    }

    public void DidClickDone()
    {
        // Ignores repeat clicks until the delayed action queued below clears the flag, with 15 as
        // its delay argument.
        if (clickedDone)
        {
            return;
        }

        clickedDone = true;
        AppController.QueueDelayedAction(() =>
        {
            clickedDone = false;
        }, 15);

        // A click that paused the combat timer is consumed here and never reaches
        // OnDoneButtonPressed.
        if (PausePhaseTimer())
        {
            return;
        }

        gameController.OnDoneButtonPressed();
    }

    void PulseButton(bool pulse)
    {
        // Starting is idempotent: a running pulse is kept rather than doubled. Stopping always
        // restores the original color.
        if (pulse)
        {
            if (doneButtonPulse != null) return;
            doneButtonPulse = DoneButtonPulse();
            StartCoroutine(doneButtonPulse);
        }
        else
        {
            if (doneButtonPulse != null)
            {
                StopCoroutine(doneButtonPulse);
            }
            doneButtonPulse = null;
            doneButton.image.color = originalDoneColor;
        }
    }

    IEnumerator DoneButtonPulse()
    {
        while (true)
        {
            // Cosine maps to 0..1 and repeats every 2π/3 ≈ 2.1 s: at t = 1 the button is fully
            // pulseColor, at 0 its original color. Real time is used, so Time.timeScale does not
            // affect it.
            float t = 0.5f + Mathf.Cos(Time.realtimeSinceStartup * 3) * 0.5f;
            doneButton.image.color = Color.Lerp(originalDoneColor, pulseColor, t);
            yield return null;
        }
    }

    void CardZoomed()
    {
        // All three buttons are hidden first, so any path that sets none leaves them hidden,
        // including unzooming and waiting for the other player.
        actionButton.SetActive(false);
        nextButton.SetActive(false);
        prevButton.SetActive(false);
        if (Player.Ready) return;  // done clicked and waiting for other player

        CardView v = GameController.fullyZoomedCard;
        if (v)
        {
            Card c = v.Card;
            // Next/prev appear for cards other than division, weather and hive cards, when the
            // card is in an explore container or in any non-deck container holding more than one
            // card.
            if (c.type != CardType.DIVISION && c.type != CardType.WEATHER && c.type != CardType.HIVE && c.container)
            {
                if (c.container.type == ContainerType.EXPLORE || (c.container.type != ContainerType.DECK && c.container.Count > 1))
                {
                    nextButton.SetActive(true);
                    prevButton.SetActive(true);
                }
            }

            // The action offered depends on phase: ACQUIRE offers play, acquire or ability use;
            // WRAP_UP offers discard; other phases branch on card type.
            if (Game.currentPhase == GamePhase.ACQUIRE)
            {
                if (c.type == CardType.RESOURCE && c.CanPlay)
                {
                    actionButtonText.text = "PLAY CARD";
                    actionButton.SetActive(true);
                }
                else if (c.CanPlay && c.container.type == ContainerType.EXPLORE)
                {
                    actionButtonText.text = "ACQUIRE CARD";
                    actionButton.SetActive(true);
                }
                else if (c.activeAbility && c.activeAbility.CanBePlayed)
                {
                    actionButtonText.text = "USE ABILITY";
                    actionButton.SetActive(true);
                }
            }
            else if (Game.currentPhase == GamePhase.WRAP_UP)
            {
                if (c.CanPlay)
                {
                    actionButtonText.text = "DISCARD";
                    actionButton.SetActive(true);
                }
            }
            else
            {
                switch (c.type)
                {
                    case CardType.ITEM:
                        // Assumes any ITEM card is an ItemCard. Equipment offers only its ability;
                        // non-equipment offers play.
                        ItemCard item = c as ItemCard;
                        if (!item.IsEquipment && item.CanPlay)
                        {
                            actionButtonText.text = "PLAY CARD";
                            actionButton.SetActive(true);
                        }
                        else if (item.IsEquipment && item.activeAbility && item.activeAbility.CanBePlayed)
                        {
                            actionButtonText.text = "USE ABILITY";
                            actionButton.SetActive(true);
                        }
                        break;
                    case CardType.NORTEC_TROOP:
                        if (c.activeAbility && c.activeAbility.CanBePlayed)
                        {
                            actionButtonText.text = "USE ABILITY";
                            actionButton.SetActive(true);
                        }
                        break;
                    case CardType.RESOURCE:
                        if (c.CanPlay)
                        {
                            actionButtonText.text = "PLAY CARD";
                            actionButton.SetActive(true);
                        }
                        break;
                    case CardType.DIVISION:
                    case CardType.WEATHER:
                        break;
                }
            }
        }
    }

    #region Notifications
    public void Notify(Notification n, object data)
    {
        if (n == Notification.CARD_ZOOMED)
        {
            CardZoomed();
        }

        // Every phase or combat-step start stops and forgets the timer and unpauses, so
        // CombatUpdate can start a fresh countdown. The slider stays visible only in combat.
        if (n == Notification.COMBAT_PHASE_STARTED || n == Notification.PHASE_STARTED)
        {
            if (phaseTimer != null)
            {
                StopCoroutine(phaseTimer);
            }
            phaseTimer = null;
            paused = false;

            if (Game.currentPhase != GamePhase.COMBAT)
            {
                fightSlider.gameObject.SetActive(false);
            }
        }
    }
    #endregion

    public void DidClickActionButton()
    {
        CardView v = GameController.fullyZoomedCard;
        if (!v) return;
        Card c = v.Card;
        // The card is captured before unzooming, since FullZoom(null, true) clears
        // fullyZoomedCard.
        GameController.FullZoom(null, true);

        if (Game.currentPhase == GamePhase.ACQUIRE)
        {
            // The checks run in a different order from CardZoomed: acquiring from an explore
            // container is tried before playing a resource.
            if (c.CanPlay && c.container.type == ContainerType.EXPLORE)
            {
                gameController.AcquireCardRequest(c);
                return;
            }
            else if (c.type == CardType.RESOURCE && c.CanPlay)
            {
                c.Play();
                return;
            }
        }
        else if (Game.currentPhase == GamePhase.WRAP_UP)
        {
            if (c.CanPlay)
            {
                // Discarding in WRAP_UP is done by trashing the card.
                c.Trash();
                return;
            }
        }

        // Reached when no phase-specific action applied, including in ACQUIRE and WRAP_UP when the
        // card cannot be played.
        if (c.activeAbility && c.activeAbility.CanBePlayed)
        {
            gameController.StartAbility(c);
            return;
        }
    }

    public void DidClickNext()
    {
        CardView v = GameController.fullyZoomedCard;
        if (v)
        {
            Card c = v.Card;
            // Explore cards jump to the top card of the neighbouring dashboard deck rather than
            // cycling within one container.
            if (c.container.type == ContainerType.EXPLORE)
            {
                DashboardDeck deck = c.container as DashboardDeck;
                int idx = -1;
                if (c.type == CardType.ITEM)
                {
                    idx = Game.itemDecks.IndexOf(deck);
                    idx++;
                    // Item decks wrap from the last back to index 0.
                    if (idx == Game.itemDecks.Count) idx = 0;
                    deck = Game.itemDecks[idx];
                }
                else
                {
                    idx = Game.troopDecks.IndexOf(deck);
                    idx++;
                    // Troop decks stay within index 3 and up. With 6 troop decks, moving on from
                    // index 5 gives 6, which wraps to 3.
                    if (idx == Game.troopDecks.Count) idx = 3;
                    if (idx < 3) idx = 3;
                    deck = Game.troopDecks[idx];
                }
                // An empty neighbouring deck has no top card, so the zoom stays where it is.
                if (deck.TopCard)
                {
                    GameController.FullZoom(deck.TopCard.view);
                }
            }
            else if (c.container.type != ContainerType.DECK)
            {
                // Other non-deck containers cycle through their own cards. With 4 cards, Next from
                // index 3 wraps to 0.
                int i = c.container.IndexOf(c);
                i++;
                if (i == c.container.Count) i = 0;
                GameController.FullZoom(c.container[i].view);
            }
        }
    }

    public void DidClickPrev()
    {
        CardView v = GameController.fullyZoomedCard;
        if (v)
        {
            Card c = v.Card;
            if (c.container.type == ContainerType.EXPLORE)
            {
                DashboardDeck deck = c.container as DashboardDeck;
                int idx = -1;
                if (c.type == CardType.ITEM)
                {
                    idx = Game.itemDecks.IndexOf(deck);
                    idx--;
                    // Item decks wrap from index 0 to the last.
                    if (idx < 0) idx = Game.itemDecks.Count - 1;
                    deck = Game.itemDecks[idx];
                }
                else
                {
                    idx = Game.troopDecks.IndexOf(deck);
                    idx--;
                    // Troop decks wrap below index 3 to the last. With 6 decks, Prev from index 3
                    // gives 2, which becomes 5.
                    if (idx < 3) idx = Game.troopDecks.Count - 1;
                    deck = Game.troopDecks[idx];
                }
                // As in DidClickNext, an empty deck has no top card to zoom.
                if (deck.TopCard)
                {
                    GameController.FullZoom(deck.TopCard.view);
                }
            }
            else if (c.container.type != ContainerType.DECK)
            {
                int i = c.container.IndexOf(c);
                i--;
                // Index 0 wraps to the last card of the container.
                if (i < 0) i = c.container.Count - 1;
                GameController.FullZoom(c.container[i].view);
            }
        }
    }

    #region Optional Resolution
    /// <summary>
    /// Called every FixedUpdate while a question is pending, so the panel is rebuilt each frame
    /// from GameController.optionalResolution.
    /// </summary>
    void OptionalResolution()
    {
        if (!optionalMode)
        {
            BringToFront();
        }
        optionalMode = true;

        doneButton.gameObject.SetActive(false);
        targetHelpPanel.gameObject.SetActive(true);
        targetHelpText.text = GameController.optionalResolution.resolutionQuestion;
        optionalPanel.SetActive(true);
        numericResolution = GameController.optionalResolution.numericResolution;
        // Each answer label's parent button is shown for choice questions, and the numeric buttons
        // for number questions, never both.
        foreach (Text t in answerTexts)
        {
            t.transform.parent.gameObject.SetActive(!numericResolution);
        }
        foreach (Text t in numericAnswerTexts)
        {
            t.transform.parent.gameObject.SetActive(numericResolution);
        }
        if (numeric)
        {
            numeric.gameObject.SetActive(numericResolution);
        }
        if (!numericResolution)
        {
            string[] answers = GameController.optionalResolution.resolutionAnswers;
            // Answer i fills button i, and that index is the value DidClickOptionalButton later
            // sends back.
            for (int i = 0; answers != null && i < answers.Length; i++)
            {
                answerTexts[i].text = answers[i];
            }
            // A question without answers defaults to NO on button 0 and YES on button 1.
            if (answers == null || answers.Length == 0)
            {
                answerTexts[0].text = "NO";
                answerTexts[1].text = "YES";
            }
        }
        else
        {
            // The held number is revalidated each frame through UpdateNumericResolution before
            // display.
            optionalNumber = GameController.optionalResolution.UpdateNumericResolution(optionalNumber);
            numeric.text = optionalNumber.ToString();
        }

        PositionRuleExplanationPopup();
    }

    public void DidClickOptionalButton(string answer)
    {
        // The button's string argument must parse as an integer, otherwise int.Parse throws.
        int i = int.Parse(answer);
        if (!numericResolution)
        {
            // A choice answer sends its index directly, restores the Done button, hides the panel
            // and returns the canvas to its far distance.
            doneButton.gameObject.SetActive(true);
            optionalPanel.SetActive(false);
            GameController.OptionalResolution(i);
            optionalMode = false;
            SendToBack();
        }
        else
        {
            // if OK, fire off answer, otherwise adjust numeric
            if (i == 2)
            {
                doneButton.gameObject.SetActive(true);
                optionalPanel.SetActive(false);
                GameController.OptionalResolution(optionalNumber);
                optionalMode = false;
                SendToBack();
            }
            else
            {
                if (i == 0)
                {
                    optionalNumber--;
                }
                else
                {
                    optionalNumber++;
                }
                // After stepping, the number is passed back through UpdateNumericResolution and
                // redisplayed; the question stays open.
                optionalNumber = GameController.optionalResolution.UpdateNumericResolution(optionalNumber);
                numeric.text = optionalNumber.ToString();
            }
        }
    }
    #endregion

    #region Division Panels
    public void InitDivisionPanels()
    {
        // Fills the top panels from relativeOrderDivisions.
        activeDivisionIcon.sprite = Division.activeDivision.smallArt;

        int i = 0;
        // Entry 0 of relativeOrderDivisions is not given a panel; panel i shows entry i + 1. With
        // 3 divisions, panels 0 and 1 are filled and the rest hidden. With one or none, every
        // panel is hidden.
        for (i = 0; i < gameController.relativeOrderDivisions.Count - 1; i++)
        {
            divisionPanels[i].Division = gameController.relativeOrderDivisions[i + 1];
        }
        for (int j = i; j < divisionPanels.Length; j++)
        {
            divisionPanels[j].gameObject.SetActive(false);
        }
    }

    public void LaneMode(bool on)
    {
        // Lane mode hides exactly the panels InitDivisionPanels filled and shows them again when
        // off.
        for (int i = 1; i < gameController.relativeOrderDivisions.Count; i++)
        {
            divisionPanels[i-1].gameObject.SetActive(!on);
        }
    }

    public void ShowOverlay(bool show)
    {
        overlay.gameObject.SetActive(show);
    }

    public void ShowDivisionOverlay(bool show)
    {
        overlay2.gameObject.SetActive(show);
    }

    public void EnableControls(bool enable)
    {
        doneButton.interactable = enable;
    }
    #endregion

    void PositionRuleExplanationPopup()
    {
        if (RuleExplanationPopup.instance)
        {
            // The popup is pushed 200 units down while the target help panel is showing, and back
            // to zero offset otherwise.
            RuleExplanationPopup.instance.OffsetPosition(targetHelpPanel.isActiveAndEnabled ? new Vector3(0, -200, 0) : Vector3.zero);
        }
    }

    #region Chat
    void OnNewMessage(ChatPanel panel, ChatMessage cm)
    {
        if (!chatOpen)
        {
            // Started by name so OnChatClick can stop it with StopCoroutine("PulseChatButton"),
            // which stops every instance started this way.
            StartCoroutine("PulseChatButton");
        }
        // Only messages with a sender play the chat sound.
        if (cm.sender)
        {
            SoundManager.Play(chatSound);
        }
    }
    #endregion

    #region UI Actions
    public void BringToFront()
    {
        // The object is deactivated around the plane-distance change, so OnDisable and OnEnable
        // run on it and its children.
        gameObject.SetActive(false);
        canvas.planeDistance = closePlaneDistance;
        gameObject.SetActive(true);
    }

    public void SendToBack()
    {
        gameObject.SetActive(false);
        canvas.planeDistance = farPlaneDistance;
        gameObject.SetActive(true);
    }

    public void OnMenuClick()
    {
        // Disables the GameController component and its controls while the options menu is open.
        gameController.enabled = false;
        gameController.ControlEnabled(false);
        BringToFront();
        optionsMenu.gameObject.SetActive(true);
        // Made the last sibling so the menu draws above the rest of the HUD.
        optionsMenu.transform.SetAsLastSibling();
    }

    public void CloseOptions()
    {
        // Re-enables the GameController component and returns the canvas to its far distance.
        gameController.enabled = true;
        SendToBack();
    }

    public void ShowDoneButton(bool show)
    {
        // Recorded so FixedUpdate keeps honouring it on later frames.
        doneButtonHidden = !show;
        doneButton.gameObject.SetActive(show);
    }

    bool chatOpen;
    public void OnChatClick()
    {
        // Opening or closing chat ends the new-message pulse and resets the icon to white.
        StopCoroutine("PulseChatButton");
        chatIcon.color = Color.white;

        chatOpen = !chatOpen;
        if (chatOpen)
        {
            chatPanel.GetComponent<Animation>().Play("GameChatPanelEnter");
        }
        else
        {
            chatPanel.GetComponent<Animation>().Play("GameChatPanelExit");
        }
    }

    IEnumerator PulseChatButton()
    {
        Color targetColor = new Color(229.0f / 255, 194.0f / 255, 0.0f / 255);
        Color originalColor = chatIcon.color;
        while (true)
        {
            // t = 1 − |sin(0.7·time)| repeats every π/0.7 ≈ 4.5 s, peaking at the target color
            // when the sine crosses zero.
            float t = 1.0f - Mathf.Abs(Mathf.Sin(Time.realtimeSinceStartup * 0.7f));
            chatIcon.color = Color.Lerp(originalColor, targetColor, t);
            yield return null;
        }
    }

    public void OnActiveDivisionClick()
    {
        // Toggles: with nothing zoomed, it ends the combat view and zooms the active division
        // card; otherwise it unzooms whatever is zoomed.
        if (!GameController.fullyZoomedCard)
        {
            GameController.instance.EndCombatView();
            GameController.FullZoom(Division.activeDivision.view);
        }
        else
        {
            GameController.FullZoom(null);
        }
    }
    #endregion

    #region Division Panel
    IEnumerator enableDivisionPanelCo;
    /// <summary>
    /// Any running fade is stopped first, so a new call restarts from the current alpha instead of
    /// two fades fighting. The default length is 0.3 s.
    /// </summary>
    public void EnableDivisionPanel(bool enable, float length = 0.3f)
    {
        if (enableDivisionPanelCo != null)
        {
            StopCoroutine(enableDivisionPanelCo);
        }

        enableDivisionPanelCo = EnableDivisionPanelCoroutine(enable, length);
        StartCoroutine(enableDivisionPanelCo);
    }

    IEnumerator EnableDivisionPanelCoroutine(bool enable, float length)
    {
        // Disabling blocks clicks at once, while enabling restores them only after the fade
        // completes.
        if (!enable)
        {
            divisionPanelsCanvasGroup.interactable = false;
            if (activeDivisionButton)
            {
                activeDivisionButton.interactable = false;
            }
        }
        float time = 0;
        float start = divisionPanelsCanvasGroup.alpha;
        float target = enable ? 1 : 0;
        // Alpha lerps from its current value. Fading out from 1 over 0.3 s gives 0.5 at 0.15 s.
        // Mathf.Lerp clamps, so overshoot on the last frame, or a zero length (time / 0 is
        // infinite), lands exactly on the target.
        while (time <= length)
        {
            yield return null;
            time += Time.deltaTime;
            float alpha = Mathf.Lerp(start, target, time / length);
            divisionPanelsCanvasGroup.alpha = alpha;
        }

        divisionPanelsCanvasGroup.interactable = enable;
        if (activeDivisionButton)
        {
            activeDivisionButton.interactable = enable;
        }
        if (activeDivisionIcon)
        {
            // The active division icon is refreshed after each fade, picking up any change of
            // active division.
            activeDivisionIcon.sprite = Division.activeDivision.smallArt;
        }
        enableDivisionPanelCo = null;
    }
    #endregion
}
