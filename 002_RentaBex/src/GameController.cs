/*
 * Runs the local player's board interaction for a turn-based card game on Unity and Photon. Each
 * frame, Update reads mouse and touch input and raycasts against the card, drag-surface, container
 * and ability layers. It turns what it finds into hold-zooms, full zooms, drags, drops, double
 * clicks and ability targeting. Abilities pass through shared static state: triggered ones queue
 * in triggeredAbilities, StartAbility moves one into targetingAbility, ResolveTargeting or the
 * done button gathers its targets, and PlayAbility or OptionalResolution finishes it. Card moves
 * go through pendingCards until an acquire, play or cancel notification moves them onto the undo
 * stacks or drops them, while Notify also lays out lanes and hands per phase, saves solo games and
 * sets the ready flag. Awake must run before the static Initialize, which uses the instance Awake
 * sets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using ExtensionMethods;

public class GameController : MonoBehaviour, IEventListener
{
    /// <summary>
    /// Camera used for every screen-to-world raycast in this class; its far clip plane becomes
    /// hitDistance, the maximum raycast length.
    /// </summary>
    public GameCamera gameCamera;
    public Camera glowCamera;
    /// <summary>
    /// Runtime holders, one per combatLaneHolders entry, that lanes are moved onto in the lane
    /// view. Unity does not serialize an internal field, so Awake allocates the array and
    /// RearrangeCombatHolders fills and rebuilds the entries.
    /// </summary>
    internal Transform[] combatHolders;
    public InGameUI inGameUI;
    public ContainerBrowserView browsingView;
    public Transform waveDashboardHolder;
    public Transform itemDashboardHolder;
    public Transform weatherDeckHolder;
    public Transform currentDivisionHolder;
    /// <summary>
    /// These holder arrays are indexed by a division's slot in relativeOrderDivisions or
    /// game.divisions, so each needs at least as many entries as there are divisions.
    /// </summary>
    public Transform[] divisionHolders;
    public Transform[] laneHolders;
    public Transform[] combatLaneHolders;
    public Transform[] handHolders;
    /// <summary>
    /// cardLayerMask picks cards and dragLayerMask gives the surface under a dragged card.
    /// containerLayerMask finds drop and target containers, and zoomedLayerMask finds ability
    /// colliders on zoomed cards.
    /// </summary>
    public LayerMask cardLayerMask;
    public LayerMask dragLayerMask;
    public LayerMask containerLayerMask;
    public LayerMask zoomedLayerMask;
    /// <summary>
    /// game.divisions rotated so that the active division is first; OrderDivisions rebuilds it, and
    /// SetupBoard uses its indices as layout slots.
    /// </summary>
    public List<Division> relativeOrderDivisions;
    public AudioClip acquireAudio;
    public AudioClip deployAudio;
    public AudioClip combatAudio;
    public AudioClip newWaveAudio;
    private float hitDistance;
    /// <summary>
    /// Created from a resource on GAME_OVER or VICTORY; OnDoneButtonPressed reactivates it if the
    /// player presses done after the game has ended.
    /// </summary>
    private VictoryDialog victoryBox;
    /// <summary>
    /// Pairs a card with the container it left, so that an undo can put it back in the same place.
    /// </summary>
    [System.Serializable]
    public struct UndoData
    {
        public Card card;
        public CardContainer originalContainer;
        public UndoData(Card c, CardContainer cont)
        {
            card = c;
            originalContainer = cont;
        }
    }
    /// <summary>
    /// FIFO queue of abilities waiting for this player. Update starts the first one whenever no
    /// ability is targeting. Awake resets it because a static field keeps its value across scene
    /// loads.
    /// </summary>
    public static List<Ability> triggeredAbilities = new List<Ability>();
    /// <summary>
    /// Only the top deploy entry is replaced, and only while it still holds original; its container
    /// is kept. For example, if the stack ends with (A, hand), replacing A with B gives (B, hand),
    /// so undo returns B to that hand.
    /// </summary>
    public void ReplaceUndoStack(Card original, Card replacement)
    {
        if (Game.currentPhase == GamePhase.DEPLOY)
        {
            if (deployedCards.Count > 0)
            {
                int idx = deployedCards.Count - 1;
                var undoData = deployedCards[idx];
                if (undoData.card == original)
                {
                    deployedCards[idx] = new UndoData(replacement, undoData.originalContainer);
                }
            }
        }
    }

    /// <summary>
    /// pendingCards is left alone because those requests still await a CARD_ACQUIRED, CARD_PLAYED
    /// or cancel notification.
    /// </summary>
    public void ClearUndo()
    {
        acquiredCards.Clear();
        deployedCards.Clear();
    }

    /// <summary>
    /// Revealed hive cards shown in a row on the camera; a card's index is its slot from the right
    /// in UpdateHighlightedHiveCardsPosition.
    /// </summary>
    private List<Card> highlightedHiveCards = new List<Card>();
    public Division activeDivision
    {
        get { return Division.activeDivision; }
    }

    /// <summary>
    /// Requests sent but not yet confirmed. While this list holds any entry, the done button is
    /// ignored and ControlEnabled locks input during ACQUIRE.
    /// </summary>
    List<UndoData> pendingCards = new List<UndoData>();
    /// <summary>
    /// LIFO stacks: UndoAcquire and UndoDeploy pop the last entry, and ClearUndo empties both when
    /// the deploy and combat phases start.
    /// </summary>
    List<UndoData> acquiredCards = new List<UndoData>();
    List<UndoData> deployedCards = new List<UndoData>();
    /// <summary>
    /// Views currently shown in the combat zoom, kept so that EndCombatView and the next CombatView
    /// can zoom them back out.
    /// </summary>
    List<CardView> combatCards = new List<CardView>();

    /// <summary>
    /// Sets the singleton and resets every static field for the scene, so zoom, click and ability
    /// state does not leak from an earlier game.
    /// </summary>
    void Awake()
    {
        instance = this;
        // Entries stay null until RearrangeCombatHolders creates them, which happens through
        // OrderDivisions.
        combatHolders = new Transform[combatLaneHolders.Length];
        // The game camera stays off until SetupBoard turns it on and picks the top view.
        gameCamera.gameObject.SetActive(false);
        game = Game.instance;
        hitDistance = gameCamera.Camera.farClipPlane;

        // Starting the click clock now means the first release cannot count as the second half of
        // a double click against a zero time.
        lastClickTime = Time.realtimeSinceStartup;

        browsingMode = false;
        fullyZoomedCard = null;
        lastClickedCard = null;

        clickedCard = null;
        zoomedCard = null;

        optionalResolution = null;
        targetingAbility = null;
        triggeredAbilities = new List<Ability>();

        // Each notification registered here has a branch in Notify; OnDestroy removes the
        // listener.
        NotificationCenter.AddListener(this, Notification.PHASE_STARTED);
        NotificationCenter.AddListener(this, Notification.COMBAT_PHASE_STARTED);
        NotificationCenter.AddListener(this, Notification.ABILITY_PLAYED);
        NotificationCenter.AddListener(this, Notification.ABILITY_TRIGGERED);
        NotificationCenter.AddListener(this, Notification.ABILITY_CANCELED);
        NotificationCenter.AddListener(this, Notification.VICTORY);
        NotificationCenter.AddListener(this, Notification.GAME_OVER);
        NotificationCenter.AddListener(this, Notification.DIVISION_REMOVED);
        NotificationCenter.AddListener(this, Notification.HIVE_CARD_HIGHLIGHTED);
        NotificationCenter.AddListener(this, Notification.CARD_BURNED);
        NotificationCenter.AddListener(this, Notification.CARD_ACQUIRED);
        NotificationCenter.AddListener(this, Notification.CARD_ACQUIRE_CANCELED);
        NotificationCenter.AddListener(this, Notification.CARD_PLAYED);
        NotificationCenter.AddListener(this, Notification.CARD_PLAY_CANCELED);
        // The in-game UI stays hidden until the static Initialize runs.
        inGameUI.gameObject.SetActive(false);

        if (Game.soloPlay)
            NordadexManager.instance.OnInvitationRecieved += OnInvitationRecieved;
    }

    /// <summary>
    /// Must be called after Awake, because it uses instance. It makes the local player's division
    /// active, orders the divisions around it and shows the UI.
    /// </summary>
    public static void Initialize()
    {
        Division.activeDivision = Game.DivisionForPlayer(Xenoshyft.Player.localPlayer);
        instance.OrderDivisions();
        instance.inGameUI.gameObject.SetActive(true);

        foreach (var handHolder in instance.handHolders)
        {
            // The factor multiplies the holders' current scale and position, so it compounds with
            // each call.
            handHolder.localScale *= 0.6666667f;
            handHolder.localPosition *= 0.6666667f;
        }
    }

    /// <summary>
    /// Rotates a queue until the active division is at the front. For example, with [A, B, C] and C
    /// active, A goes to the back to give B, C, A, then B goes to give C, A, B. The active division
    /// must be in game.divisions for the loop to stop, and Peek throws on an empty list.
    /// </summary>
    public void OrderDivisions()
    {
        var queue = new Queue<Division>(game.divisions);
        while (queue.Peek() != Division.activeDivision)
        {
            var d = queue.Dequeue();
            queue.Enqueue(d);
        }
        relativeOrderDivisions = new List<Division>(queue);

        // Combat holders are rebuilt after each reordering because their placement depends on the
        // division count.
        RearrangeCombatHolders();
    }



    /// <summary>
    /// Set in Awake; the static helpers such as FullZoom, ShowHand and CombatView reach the scene
    /// through it.
    /// </summary>
    public static GameController instance;
    protected static Game game;
    /// <summary>
    /// When set, acquiring skips the Xenosathem cost check, and undoing an acquire skips the
    /// refund.
    /// </summary>
    internal bool DEBUG_MODE;

    /// <summary>
    /// zoomedCard is the temporary zoom shown while a press is held, and fullyZoomedCard is the
    /// zoom opened by FullZoom. clickedCard is the card under the current press, and
    /// lastClickedCard is the card of the previous release, used for double clicks.
    /// </summary>
    static CardView zoomedCard;
    static CardView clickedCard;
    static CardView lastClickedCard;
    public static CardView fullyZoomedCard;

    /// <summary>
    /// zoomTime is in seconds and doubleClickTime is the longest gap between releases. dragSqrMag
    /// is a pixel distance that is squared when used, and dragTreshold is the half-width in degrees
    /// of the swipe cone.
    /// </summary>
    const float zoomTime = 0.2f;
    const float doubleClickTime = 0.5f;
    const float dragSqrMag = 30f;
    const float dragTreshold = 60f;

    Vector3 touchStart;
    CardView draggedCard;
    float touchTimer;
    float lastClickTime;
    bool lastTouchOnUI;

    /// <summary>
    /// hadMultipleTouches stays set from the moment a second finger lands until every finger lifts,
    /// so the release that ends a pinch is not read as a targeting tap.
    /// </summary>
    bool hasMultipleTouches;
    bool hadMultipleTouches;

    public static bool browsingMode = false;
    /// <summary>
    /// Set by DoCombatView. While it is set, Update only waits for a release to close the combat
    /// view or start an ability tapped on a combat card.
    /// </summary>
    private static bool combatMode = false;
    /// <summary>
    /// targetingAbility is the ability collecting targets. optionalResolution holds an ability
    /// whose targets are chosen and that waits for OptionalResolution to get an option index.
    /// </summary>
    public static Ability targetingAbility, optionalResolution;

    /// <summary>
    /// Only created for abilities that can target DECK or DIVISION containers; PlayAbility and a
    /// cancel from the done button close it.
    /// </summary>
    private StaticViewTargeting staticViewTargeting;

    /// <summary>
    /// A tapped target is confirmed only after 0.25 seconds. Tapping the same card again before
    /// then disarms it and opens a full zoom.
    /// </summary>
    float abilityResolvingTimer;
    CardView abilityResolvingTarget;
    /// <summary>
    /// The checks run in priority order, and each early return hides the rest of the frame's input
    /// from the later handlers, so moving a block changes which gesture wins.
    /// </summary>
    void Update()
    {
        if (!game)
            return;

        // Once set, the flag clears only on a frame with no touches, even if the finger count has
        // dropped back to one.
        if (!hadMultipleTouches)
            hadMultipleTouches = hasMultipleTouches;
        else if (Input.touches.Length == 0)
            hadMultipleTouches = false;

        hasMultipleTouches = Input.touches.Length > 1;

        // if we have stuff to resolve from other events
        if (!targetingAbility && triggeredAbilities.Count > 0)
        {
            // At most one queued ability starts per frame, and the rest of the frame is skipped.
            // The ControlEnabled call refreshes the UI controls before the ability starts.
            ControlEnabled(true);
            Ability ability = triggeredAbilities[0];
            triggeredAbilities.RemoveAt(0);
            StartAbility(ability);
            return;
        }

        // When input is locked or several fingers are down, every drag, zoom and click reference
        // is released, so nothing stays held once control returns.
        if (!ControlEnabled(true) || hasMultipleTouches)
        {
            // if we have anything dragged or zoomed, but control is not enabled, remove anything from the slot
            if (draggedCard)
            {
                draggedCard.StopDragging();
                draggedCard = null;
            }
            // or full zoomed out
            if (fullyZoomedCard)
            {
                FullZoom(null);
            }
            // or zoomed in
            if (zoomedCard)
            {
                zoomedCard.ZoomOut();
                zoomedCard = null;
            }
            clickedCard = null;
            lastClickedCard = null;
            return;
        }

        // && binds tighter than ||, so this runs while the button is held with nothing dragged, or
        // on the frame of a press. A press over the UI ends the frame, so cards under the UI are
        // not picked.
        if (!draggedCard && Input.GetMouseButton(0) || Input.GetMouseButtonDown(0))
        {
            lastTouchOnUI = false;
            if (inGameUI.IsOverUI(Input.mousePosition))
            {
                lastTouchOnUI = true;
            }

            foreach (Touch touch in Input.touches)
            {

                if (inGameUI.IsOverUI(touch.position))
                {
                    lastTouchOnUI = true;
                    break;
                }
            }

            if (lastTouchOnUI)
                return;
        }

        // special case if we're letting go of a touch on UI
        if (Input.GetMouseButtonUp(0) && lastTouchOnUI)
        {
            // With a drag in progress the release falls through, so the card is still dropped
            // below.
            lastTouchOnUI = false;
            if (!draggedCard)
            {

                if (zoomedCard)
                {
                    zoomedCard.ZoomOut();
                    zoomedCard = null;
                }
                return;
            }
        }

        // the next variable when we're zoomed in and releasing
        if (fullyZoomedCard && Input.GetMouseButtonUp(0))
        {
            // Setting lastClickTime here means a release that closes a full zoom also starts the
            // double-click window.
            lastClickTime = Time.realtimeSinceStartup;
            touchTimer = 0;

            // Abilities on the zoomed card can be started only while the player is not ready.
            if (!Xenoshyft.Player.Ready)
            {

                Ray ray = gameCamera.Camera.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit, hitDistance, zoomedLayerMask) && hit.transform.gameObject.layer == LayerMask.NameToLayer("Ability")) // if we're targeting
                {

                    Ability ability = fullyZoomedCard.AbilityForCollider(hit.collider);
                    if (ability && ability.CanBePlayed)
                    {
                        // Other card types zoom out instantly. For DIVISION and WEATHER the view
                        // is left as it is, and only the reference is cleared.
                        if (fullyZoomedCard.Card.type != CardType.DIVISION && fullyZoomedCard.Card.type != CardType.WEATHER)
                            FullZoom(null, true);
                        else
                            fullyZoomedCard = null;

                        StartAbility(ability);
                        return;
                    }
                }
            }

            // Any other release while fully zoomed closes the zoom and ends the frame.
            FullZoom(null);
            return;
        }

        // lastly, first thing to do if there's an ability targeting in place
        if (targetingAbility)
        {
            // Runs every frame while targeting, and the rest of Update still runs after it, so
            // drags and zooms keep working during targeting.
            ResolveTargeting();
        }

        // after all UI has been done, check if we want to view offensive lanes
        if (combatMode)
        {
            if (Input.GetMouseButtonUp(0))
            {
                // Any release closes the combat view, whether or not it hits an ability.
                EndCombatView();

                if (!Xenoshyft.Player.Ready)
                {
                    Ray ray = gameCamera.Camera.ScreenPointToRay(Input.mousePosition);
                    RaycastHit hit;
                    if (Physics.Raycast(ray, out hit, hitDistance, zoomedLayerMask) && hit.transform.gameObject.layer == LayerMask.NameToLayer("Ability")) // if we're targeting
                    {
                        // The ability collider sits two levels below the CardView in the
                        // hierarchy, so this lookup depends on that nesting.
                        CardView cardView = hit.transform.parent.parent.GetComponent<CardView>();

                        Ability ability = cardView.AbilityForCollider(hit.collider);
                        if (ability && ability.CanBePlayed)
                        {
                            StartAbility(ability);
                        }
                    }
                }
            }

            // No other input is handled while the combat view is open.
            return;
        }

        if (Input.GetMouseButtonDown(0))
        {
            // A press starts a new gesture. clickedCard changes only if a card is hit; otherwise
            // it keeps the null left by the last release.
            touchTimer = 0;
            touchStart = Input.mousePosition;

            Ray ray = gameCamera.Camera.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, hitDistance, cardLayerMask))
                clickedCard = hit.transform.GetComponent<CardView>();
        }
        
        if (Input.GetMouseButton(0))
        {
            touchTimer += Time.deltaTime;
            // The hold-zoom opens once the press outlasts zoomTime, for example after 0.25 seconds
            // against the 0.2 limit, and only when nothing else is dragged, browsed or fully
            // zoomed.
            if (clickedCard && !draggedCard && !browsingMode && !zoomedCard && !fullyZoomedCard && touchTimer > zoomTime)
            {
                zoomedCard = clickedCard.Zoom();
            }

            if (clickedCard && !draggedCard && browsingMode)
            {
                // While browsing, sliding a held finger over cards moves the browser's selection
                // instead of dragging.
                browsingView.MoveSelection(clickedCard);
            }
            
            if (!draggedCard)
            {

                if (clickedCard)
                {
                    // Compares the squared distance with 30 × 30 = 900 and so needs no square
                    // root. A move of (20, 25) gives 1025, which starts a drag; a move of (20, 20)
                    // gives 800, which does not.
                    bool shouldStartDrag = (Input.mousePosition - touchStart).sqrMagnitude > dragSqrMag * dragSqrMag && !browsingMode && !targetingAbility && !fullyZoomedCard;
                    
                    // check for swipes in our hand
                    CardView ccv = null;
                    Ray ray = gameCamera.Camera.ScreenPointToRay(Input.mousePosition);
                    RaycastHit hit;
                    if (Physics.Raycast(ray, out hit, hitDistance, cardLayerMask))
                    {
                        ccv = hit.transform.GetComponent<CardView>();

                    }
                    // In a browsable container, sliding onto another card makes it the clicked
                    // card, resets the start point and moves an open hold-zoom to it. A drag then
                    // starts only inside the cone checked below.
                    if (ccv && ccv.containerView && ccv.containerView.browsingMode != BrowsingMode.NONE)
                    {
                        if (ccv != clickedCard)
                        {
                            clickedCard = ccv;
                            touchStart = Input.mousePosition;

                            if (zoomedCard)
                            {
                                zoomedCard.ZoomOut();

                                if (clickedCard)
                                {
                                    zoomedCard = clickedCard.Zoom();
                                }
                            }
                        }

                        var vector = Input.mousePosition - touchStart;
                        float angle = Mathf.Atan2(vector.y, vector.x) * Mathf.Rad2Deg;

                        // Horizontal rows accept drags near 90 degrees and other rows near 0
                        // degrees, and Abs folds downward angles onto upward ones. In a horizontal
                        // row, (10, 40) gives about 76 degrees, which lies in (30, 150), so a drag
                        // starts; (40, 10) gives about 14 degrees and is treated as a swipe along
                        // the row.
                        float treshold = clickedCard.containerView.browsingMode == BrowsingMode.HORIZONTAL ? 90 : 0;
                        angle = Mathf.Abs(angle);

                        if (angle > treshold - dragTreshold && angle < treshold + dragTreshold)
                        {
                            shouldStartDrag = shouldStartDrag && !targetingAbility && !Xenoshyft.Player.Ready;
                        }
                        else
                        {
                            shouldStartDrag = false;
                        }

                    }


                    // CanPlay is the last gate, and starting a drag closes the hold-zoom.
                    if (shouldStartDrag && clickedCard && clickedCard.CanPlay)
                    {
                        draggedCard = clickedCard;

                        draggedCard.StartDragging();

                        if (zoomedCard)
                        {
                            zoomedCard.ZoomOut();
                            zoomedCard = null;
                        }
                    }
                }
            }
            else
            {
                Ray ray = gameCamera.Camera.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit, hitDistance, dragLayerMask))
                {
                    // The card is first put 10 units above the drag surface. A ray is then cast
                    // down from 100 units higher, and the card is lifted to 10 units above
                    // whatever it hits. For example, a surface hit at y = 0 places the card at 10;
                    // if the probe from 110 hits something at y = 5, the card moves to 15.
                    Vector3 pos = hit.point;
                    pos.y += 10;
                    draggedCard.transform.position = pos;

                    pos.y += 100;
                    if (Physics.Raycast(pos, -draggedCard.transform.up, out hit))
                    {
                        pos.y = hit.point.y + 10;
                        draggedCard.transform.position = pos;
                    }
                }

                // In multiplayer, dragging a card from a hand owned by another division is
                // dropped: the references are cleared without StopDragging.
                if (!Game.soloPlay && draggedCard.containerView.Container.type == ContainerType.HAND && draggedCard.Card.owner != Division.activeDivision)
                {
                    clickedCard = null;
                    zoomedCard = null;
                    draggedCard = null;
                }
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            // The release order is drop, close the hold-zoom, check for a double click, then clear
            // the gesture state, because the double-click check still needs clickedCard.
            touchTimer = 0;
            if (draggedCard)
            {

                // check if we should drop the card somewhere
                CardContainerView ccv = RaycastContainerView();

                ResolveCardDrop(ccv);
            }

            if (zoomedCard)
            {
                zoomedCard.ZoomOut();
            }

            // The double-click gap is measured from release to release, and no double click is
            // read during targeting. For example, releases 0.3 seconds apart on the same card
            // count, but 0.6 seconds apart do not.
            if (!targetingAbility && Time.realtimeSinceStartup - lastClickTime < doubleClickTime
                && lastClickedCard && lastClickedCard == clickedCard)
            {
                ResolveDblClick(clickedCard.Card);
            }
            lastClickTime = Time.realtimeSinceStartup;
            lastClickedCard = clickedCard;

            clickedCard = null;
            zoomedCard = null;
            draggedCard = null;
        }
    }

    /// <summary>
    /// Returns null when nothing on the container layer is under the cursor, or when the hit
    /// collider has no CardContainerView.
    /// </summary>
    CardContainerView RaycastContainerView()
    {
        CardContainerView ccv = null;
        Ray ray = gameCamera.Camera.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, hitDistance, containerLayerMask))
        {
            ccv = hit.collider.GetComponent<CardContainerView>();
        }
        return ccv;
    }
    /// <summary>
    /// A combat card opens the combat view unless it is a NORTEC_TROOP, which gets a full zoom if
    /// revealed. A trash card opens its container, a revealed card gets a full zoom, and an
    /// unrevealed card does nothing.
    /// </summary>
    private void ResolveDblClick(Card clickedCard)
    {
        if (Game.CardsInCombat.Contains(clickedCard))
        {
            if (clickedCard.type != CardType.NORTEC_TROOP) StartCoroutine(CombatView());
            else if (clickedCard.revealed) FullZoom(clickedCard.view);
        }
        else if (clickedCard.IsInTrash && !browsingMode)
        {
            ViewCardContainer(clickedCard.container, true);
        }
        else if (clickedCard.revealed)
        {
            FullZoom(clickedCard.view);
        }
    }
    /// <summary>
    /// Acts only while the targeting ability accepts DIVISION targets. ResolveTargeting reads the
    /// passed view only inside its release check, so it takes effect on a frame where the button is
    /// released.
    /// </summary>
    public static void DidSelectDivision(Division d)
    {
        if (targetingAbility != null && targetingAbility.targetTypes.Contains(CardType.DIVISION))
        {

            instance.ResolveTargeting(d.view);
        }
    }

    /// <summary>
    /// Toggles: if a container is already being browsed this closes it, otherwise it opens the
    /// division's hand.
    /// </summary>
    public static void ShowHand(Division d)
    {
        if (browsingMode)
        {
            instance.EndBrowsing();
        }
        else
        {
            instance.ViewCardContainer(d.hand, false);
        }
    }

    /// <summary>
    /// Ignored while browsing. The current targetingAbility is handed to the browser so that cards
    /// inside the container can be targeted.
    /// </summary>
    public void ViewCardContainer(CardContainer c, bool viewTrash)
    {
        if (browsingMode)
            return;

        instance.inGameUI.ShowOverlay(true);
        browsingView.viewTrash = viewTrash;
        browsingView.targetingAbility = targetingAbility;
        browsingMode = true;
        browsingView.Container = c;
    }

    public void EndBrowsing()
    {
        instance.inGameUI.ShowOverlay(false);
        browsingMode = false;
        browsingView.EndBrowsing();

    }

    /// <summary>
    /// Decides a dropped card's fate by phase. Each branch either sends a request, plays or trashes
    /// the card, or returns it with StopDragging, which goes to ccv when given.
    /// </summary>
    private void ResolveCardDrop(CardContainerView ccv)
    {
        switch (Game.currentPhase)
        {
            case GamePhase.ACQUIRE:
                switch (draggedCard.Card.type)
                {
                    case CardType.RESOURCE:
                        // During ACQUIRE a resource dropped anywhere except on a hand is played,
                        // and one dropped on a hand goes back into it.
                        if (!ccv || ccv && ccv.Container.type != ContainerType.HAND)
                            draggedCard.Card.Play();
                        else
                            draggedCard.StopDragging(ccv);
                        break;
                    case CardType.NORTEC_TROOP:
                    case CardType.ITEM:
                        // Troops and items must be dropped on a hand to request an acquire; ccv is
                        // cleared so that any other drop sends them back to where they came from.
                        if (ccv && (ccv.Container.type == ContainerType.HAND))
                        {
                            AcquireCardRequest(draggedCard.Card);
                        }
                        else
                        {
                            ccv = null;
                            draggedCard.StopDragging(ccv);
                        }
                        break;
                    default:
                        draggedCard.StopDragging(ccv);
                        break;
                }
                break;

            case GamePhase.DEPLOY:
            case GamePhase.COMBAT:

                if (draggedCard.Card.type == CardType.ITEM)
                {
                    ItemCard item = draggedCard.Card as ItemCard;
                    // Items that are neither equipment nor deployable are used as abilities
                    // instead of being placed in a lane.
                    if (!item.IsEquipment && !item.isDeployable)
                    {
                        StartAbility(draggedCard.Card);
                        return;
                    }
                }

                if (ccv && ccv.Container.type == ContainerType.LANE && ccv.CanTakeCard(draggedCard))
                {
                    var card = draggedCard.Card;
                    // Only cards leaving a hand are recorded as pending. The view stays
                    // non-interactable until the CARD_PLAYED or CARD_PLAY_CANCELED handler turns
                    // it back on.
                    if (card.container.type == ContainerType.HAND)
                        pendingCards.Add(new UndoData(card, card.container));
                    draggedCard.interactable = false;
                    draggedCard.Card.PlayCardRequest(ccv.Container);
                }
                else
                {
                    draggedCard.StopDragging();
                }
                break;

            case GamePhase.WRAP_UP:

                // During WRAP_UP a card dropped on a container of the same type as its own stays;
                // a drop anywhere else trashes it.
                if (ccv && ccv.Container.type == draggedCard.Card.container.type)
                {
                    draggedCard.StopDragging(ccv);
                }
                else
                {
                    draggedCard.Card.Trash();
                }
                break;

            default:
                if (ccv && ccv.CanTakeCard(draggedCard))
                {
                    draggedCard.StopDragging(ccv);
                }
                else
                {
                    draggedCard.StopDragging();
                }
                break;

        }
    }

    /// <summary>
    /// Only cards from the ALIEN_DECK that the active division can afford are requested, unless
    /// DEBUG_MODE is set. For example, a cost of 4 with 3 Xenosathem sends the card back. A
    /// non-master client moves the card into the hand at once; the master relies on the
    /// CARD_ACQUIRED handler.
    /// </summary>
    public void AcquireCardRequest(Card c)
    {
        NortecCard card = c as NortecCard;


        CardContainerView ccv = activeDivision.hand.view;

        if (card.container.type != ContainerType.ALIEN_DECK)
            ccv = null;
        else if (!DEBUG_MODE && activeDivision.Xenosathem < card.cost)
            ccv = null;


        if (ccv)
        {
            pendingCards.Add(new UndoData(card, card.container));
            game.AcquireCardRequest(card, activeDivision, true);
            if (!PhotonNetwork.isMasterClient)
                c.view.StopDragging(ccv);
        }
        else
        {
            c.view.StopDragging();
        }
    }    

    public void UndoClicked()
    {
        if (Game.currentPhase == GamePhase.ACQUIRE)
            UndoAcquire();
        else if (Game.currentPhase == GamePhase.DEPLOY)
            UndoDeploy();
    }
    /// <summary>
    /// Pops the last acquire, refunds its cost clamped at zero (a cost of 3 returns 3, and -1
    /// returns 0), clears the owner and puts the card back locally in its original container.
    /// </summary>
    public bool UndoAcquire()
    {
        if (Game.currentPhase != GamePhase.ACQUIRE)
            return false;

        if (acquiredCards.Count <= 0)
            return false;

        Card card = acquiredCards[acquiredCards.Count - 1].card;
        CardContainer originalContainer = acquiredCards[acquiredCards.Count - 1].originalContainer;
        acquiredCards.RemoveAt(acquiredCards.Count - 1);
        if (!DEBUG_MODE)
            card.owner.Xenosathem += Mathf.Max(0, card.cost);
        card.Owner = null;
        originalContainer.AddCard(card);
        return true;
    }
    /// <summary>
    /// Unlike UndoAcquire, this sends a request with AddCardRequest instead of moving the card
    /// directly.
    /// </summary>
    public bool UndoDeploy()
    {
        if (Game.currentPhase != GamePhase.DEPLOY)
            return false;

        if (deployedCards.Count <= 0)
            return false;

        var undoData = deployedCards[deployedCards.Count - 1];
        deployedCards.RemoveAt(deployedCards.Count - 1);
        undoData.originalContainer.AddCardRequest(undoData.card);
        return true;
    }

    public bool CanUndo
    {
        get
        {
            if (Game.currentPhase == GamePhase.ACQUIRE && acquiredCards.Count > 0)
                return true;
            if (Game.currentPhase == GamePhase.DEPLOY && deployedCards.Count > 0)
                return true;
            return false;
        }
    }

    /// <summary>
    /// Starts the card's activeAbility.
    /// </summary>
    public void StartAbility(Card c)
    {
        StartAbility(c.activeAbility);
    }
    /// <summary>
    /// Refuses a null ability, a second ability while one is targeting, and one that cannot be
    /// played. An ability with targets then waits for ResolveTargeting; one without targets gets
    /// PrePlay at once and then either plays or moves to optionalResolution.
    /// </summary>
    void StartAbility(Ability a)
    {
        Debug.Log("Starting ability: " + a);
        if (!a)
            return;

        if (targetingAbility)
        {
            Debug.LogError("Trying to start ability with targeting ability up", targetingAbility);
            return;
        }

        if (!a.CanBePlayed)
        {
            Debug.LogWarning("GameController let an ability be played that couldn't:  " + targetingAbility);
            return;
        }

        a.StartAbility();

        targetingAbility = a;

        // Starting TELEKINESIS during DEPLOY empties both undo stacks, so earlier moves can no
        // longer be undone.
        if (Game.currentPhase == GamePhase.DEPLOY && targetingAbility.card && targetingAbility.card.id == CardID.TELEKINESIS)
            ClearUndo();

        if (targetingAbility.numTargets != 0)
        {
            if (targetingAbility.targets == null)
                targetingAbility.targets = new List<Card>();

            targetingAbility.card.view.WillCast();
            NotificationCenter.Announce(Notification.ABILITY_IS_TARGETTING);

            // Only abilities that can target decks or divisions get the static view targeting
            // helper.
            if (targetingAbility.targetContainers.Contains(ContainerType.DECK) || targetingAbility.targetContainers.Contains(ContainerType.DIVISION))
            {
                staticViewTargeting = new StaticViewTargeting(targetingAbility);
            }
        }
        else
        {
            if (targetingAbility.targets == null)
                targetingAbility.targets = new List<Card>();

            // PrePlay always runs before Play, with the same target array.
            targetingAbility.PrePlay(targetingAbility.targets.ToArray());

            if (!targetingAbility.optionalResolution)
            {
                targetingAbility.Play(targetingAbility.targets.ToArray(), 0);
                targetingAbility = null;
            }
            else
            {
                optionalResolution = targetingAbility;
                targetingAbility = null;
            }
        }
    }

    /// <summary>
    /// Works in two modes: container targeting takes a release over a container, and card targeting
    /// arms a target that confirms after a delay.
    /// </summary>
    void ResolveTargeting(CardView targetCardView = null)
    {
        if (combatMode)
            EndCombatView();

        // While an option is pending, input is ignored here; the choice arrives through
        // OptionalResolution.
        if (optionalResolution)
            return; // resolve buttons

        if (targetingAbility.targetContainer)
        {
            if (Input.GetMouseButtonUp(0))
            {
                CardContainerView ccv = RaycastContainerView();
                if (!ccv)
                    return;

                if (targetingAbility.TargetContainer(ccv.Container))
                {
                    PlayAbility();
                }
            }
        }
        else
        {

            if (abilityResolvingTarget)
            {
                if ((abilityResolvingTimer -= Time.deltaTime) <= 0)
                {
                    targetCardView = abilityResolvingTarget;
                    abilityResolvingTarget = null;
                    // With one target the armed card plays at once. With more, an already chosen
                    // card is toggled off unless the same target may be chosen twice, and
                    // otherwise it is added and the ability plays when the count reaches
                    // numTargets. For example, with two targets, A then B plays after B.
                    if (targetingAbility.numTargets == 1)
                    {
                        targetingAbility.targets.Add(targetCardView.Card);
                        PlayAbility();
                    }
                    else if (!targetingAbility.allowSameTargets && targetingAbility.targets.Contains(targetCardView.Card))
                        targetingAbility.targets.Remove(targetCardView.Card);
                    else
                    {
                        targetingAbility.targets.Add(targetCardView.Card);
                        if (targetingAbility.targets.Count == targetingAbility.numTargets)
                        {
                            PlayAbility();
                        }
                    }
                    // The confirm frame reads no further input.
                    return;
                }
            }

            if (!hadMultipleTouches && Input.GetMouseButtonUp(0))
            {
                // check if we zoomed in for a second before selecting something
                Ray ray = gameCamera.Camera.ScreenPointToRay(Input.mousePosition);
                // Releasing a hold-zoom only closes it and never selects a target.
                if (zoomedCard)
                {
                    zoomedCard.ZoomOut();
                    zoomedCard = null;
                    return;
                }

                RaycastHit hit;
                // A raycast hit counts only if it is the card that was pressed, so pressing one
                // card and releasing on another selects nothing.
                if (targetCardView == null && Physics.Raycast(ray, out hit, hitDistance, cardLayerMask))
                {
                    targetCardView = hit.collider.GetComponent<CardView>();

                    if (targetCardView != clickedCard)
                        targetCardView = null;
                }
                if (targetCardView && !browsingMode && targetCardView.Card.IsInTrash)
                {
                    ViewCardContainer(clickedCard.Card.container, true);
                }
                else if (targetCardView && targetingAbility.CanTarget(targetCardView.Card))
                {
                    // The first tap on a valid target arms it for 0.25 seconds; while browsing, a
                    // first tap on another card only selects it in the browser. A second tap on
                    // the armed card disarms it and, if the card is revealed, opens a full zoom.
                    if (targetCardView != abilityResolvingTarget)
                    {
                        if (browsingMode && browsingView.SelectedCard != targetCardView)
                        {
                            browsingView.SelectedCard = targetCardView;
                            return;
                        }

                        abilityResolvingTarget = targetCardView;
                        abilityResolvingTimer = 0.25F;
                    }
                    else
                    {
                        abilityResolvingTarget = null;

                        if (targetCardView && targetCardView.Card.revealed)
                            FullZoom(targetCardView);
                    }
                }
            }
        }
    }

    /// <summary>
    /// targetingAbility is cleared before Play runs, so during Play the controller no longer treats
    /// the ability as targeting. Targeting helpers, browsing and cast animations are closed after
    /// it plays.
    /// </summary>
    private void PlayAbility()
    {
        targetingAbility.PrePlay(targetingAbility.targets.ToArray());

        if (!targetingAbility.optionalResolution)
        {
            Ability abilityToPlay = targetingAbility;
            targetingAbility = null;
            abilityToPlay.Play(abilityToPlay.targets.ToArray(), 0);
            if (staticViewTargeting != null) staticViewTargeting.Close();
            staticViewTargeting = null;
            if (browsingMode) EndBrowsing();
            CardView.EndCastingAnimations(abilityToPlay.card.view);
        }
        else
        {
            optionalResolution = targetingAbility;
            targetingAbility = null;
        }
    }
    
    /// <summary>
    /// Called with the chosen option index, and it needs optionalResolution to be set. It plays
    /// with the targets already chosen, then clears both ability slots.
    /// </summary>
    public static void OptionalResolution(int optionalIndex)
    {

        optionalResolution.Play(optionalResolution.targets.ToArray(), optionalIndex);
        CardView.EndCastingAnimations(optionalResolution.card.view);
        targetingAbility = null;
        optionalResolution = null;
    }

    /// <summary>
    /// Ignored while requests are pending. After the game ends it reopens the result dialog.
    /// Otherwise it disables the done button and either readies the player, keeps a mandatory
    /// ability open, cancels an ability without optional targets, or plays one that has optional
    /// targets with whatever was chosen.
    /// </summary>
    public void OnDoneButtonPressed()
    {
        if (pendingCards.Count > 0)
            return;
        CardView.EndCastingAnimations();
        //fow now we only do warning dialogs and setting yourself as ready at ACQUIRE and DEPLOY phases

        if (Game.currentPhase == GamePhase.GAME_OVER)
        {
            victoryBox.gameObject.SetActive(true);
        }
        else
        {
            inGameUI.doneButton.interactable = false;
            if (targetingAbility == null)
            {
                ReadyPlayer();
            }
            else
            {
                if (targetingAbility.mandatory)
                    return;
                if (targetingAbility.optionalTargets == false)
                {
                    targetingAbility.card.view.StopDragging();

                    targetingAbility.CancelTargeting();

                    Ability cancelAbility = targetingAbility;
                    // IndexOf gives -1 when the ability is not among the card's triggered
                    // abilities. Other clients receive that index with the cancel notification.
                    int triggeredIdx = cancelAbility.card.triggeredAbilities.IndexOf(cancelAbility);
                    targetingAbility = null;
                    if (staticViewTargeting != null) staticViewTargeting.Close();
                    staticViewTargeting = null;

                    NotificationCenter.NetAnnounce(Notification.ABILITY_CANCELED, cancelAbility.card, triggeredIdx);
                }
                else
                {
                    targetingAbility.Play(targetingAbility.targets.ToArray(), 0);
                    targetingAbility = null;
                }
            }
        }
    }

    /// <summary>
    /// Returns an empty string for a null or empty list, and ReadyPlayer reads an empty string as
    /// "no warning". For divisions titled X and Y it gives baseWarning, a line (X, Y), then the
    /// question.
    /// </summary>
    private static string FormatWarning(List<Division> divisions, string baseWarning, string question)
    {
        if (divisions == null || divisions.Count <= 0)
            return string.Empty;

        var builder = new StringBuilder();
        builder.AppendLine(baseWarning).Append("(").Append(divisions[0].title);

        for (int i = 1; i < divisions.Count; i++)
        {
            builder.Append(", ").Append(divisions[i].title);
        }

        builder.AppendLine(")").Append(question);

        return builder.ToString();
    }

    /// <summary>
    /// A player who is already ready is simply unreadied. Otherwise the divisions to check are all
    /// of them in solo play, or only the active one. The phase decides whether a warning dialog
    /// appears before the player becomes ready.
    /// </summary>
    private void ReadyPlayer()
    {
        if (Xenoshyft.Player.Ready)
        {
            Xenoshyft.Player.Ready = false;
            return;
        }

        string warningText = string.Empty;
        List<Division> checkDivisions;

        if (Game.soloPlay)
        {
            checkDivisions = game.divisions;
        }
        else
        {
            checkDivisions = new List<Division>();
            checkDivisions.Add(activeDivision);
        }

        List<Division> divisionsToNotify = new List<Division>();

        switch (Game.currentPhase)
        {
            case GamePhase.ACQUIRE:
                // During ACQUIRE, unspent Xenosathem triggers the warning. If none is left, any
                // resource card still in a hand triggers the same text.
                foreach (var division in checkDivisions)
                {
                    if (division.Xenosathem > 0)
                        divisionsToNotify.Add(division);
                }

                if (divisionsToNotify.Count > 0)
                    warningText = FormatWarning(divisionsToNotify, "You still have Xenosathem in your pool.","Are you sure you want to continue?");
                else
                {
                    foreach (var division in checkDivisions)
                    {
                        foreach (var card in division.hand)
                        {
                            if (card.type == CardType.RESOURCE)
                            {
                                divisionsToNotify.Add(division);
                                break;
                            }
                        }
                    }

                    if (divisionsToNotify.Count > 0)
                        warningText = FormatWarning(divisionsToNotify, "You still have Xenosathem in your pool.","Are you sure you want to continue?");
                }
                break;

            case GamePhase.DEPLOY:

                // During DEPLOY, a troop or an equipment or deployable item left in a hand
                // triggers the warning; each division is listed at most once because of the
                // breaks.
                foreach (var division in checkDivisions)
                {
                    foreach (var card in division.hand)
                    {
                        if (card.type == CardType.NORTEC_TROOP)
                        {
                            divisionsToNotify.Add(division);
                            break;
                        }
                        else if (card.type == CardType.ITEM)
                        {
                            ItemCard itemCard = card as ItemCard;
                            if (itemCard.IsEquipment || itemCard.isDeployable)
                            {
                                divisionsToNotify.Add(division);
                                break;
                            }
                        }
                    }
                }

                if (divisionsToNotify.Count > 0)
                {
                    warningText = FormatWarning(divisionsToNotify, "You still have deployable cards in your hand.", "Are you sure you want to continue?");
                }

                break;
        }

        if (warningText.Length == 0)
        {
            // The player was found not ready above, so this toggle always sets ready.
            Xenoshyft.Player.Ready = !Xenoshyft.Player.Ready;
        }
        else
        {
            DialogBox db = Resources.Load<DialogBox>("UI/ConfirmDialog");
            db = Instantiate<DialogBox>(db);
            db.title.text = "WARNING";
            db.title.color = Color.yellow;
            db.text.text = warningText;
            // The player becomes ready only through the dialog's second button, in
            // ClickedReadyWarningDialog.
            db.Click += ClickedReadyWarningDialog;
        }
    }

    void ClickedReadyWarningDialog(DialogBox dialogBox, UnityEngine.UI.Button buttonClicked)
    {
        dialogBox.Dismiss();

        // Any button dismisses the dialog, but only the second sets ready.
        if (dialogBox.buttons.IndexOf(buttonClicked) == 1)
            Xenoshyft.Player.Ready = true;
    }

    /// <summary>
    /// With a card, any current full zoom is closed and the new card zooms in; with null, the zoom
    /// just closes. CARD_ZOOMED is announced in both cases, with null on close.
    /// </summary>
    public static void FullZoom(CardView c, bool instantly = false)
    {
        if (c)
        {
            if (fullyZoomedCard)
            {
                // StartCoroutine runs a coroutine up to its first yield at once, and DoFullZoomOut
                // has none before finishing. It therefore reads and closes the old card before the
                // next line replaces it.
                instance.StartCoroutine(instance.DoFullZoomOut(instantly));
            }
            fullyZoomedCard = c;
            instance.StartCoroutine(instance.DoFullZoom());
        }
        else
        {
            instance.StartCoroutine(instance.DoFullZoomOut(instantly));
        }

        NotificationCenter.Announce(Notification.CARD_ZOOMED, c);
    }

    IEnumerator DoFullZoom()
    {
        // previousContainer is set only if it is empty, so a card's earlier origin is kept.
        if (!fullyZoomedCard.Card.previousContainer)
            fullyZoomedCard.Card.previousContainer = fullyZoomedCard.Card.container;

        fullyZoomedCard.FullZoom();

        yield return new WaitForSeconds(zoomTime + 0.05f);
    }

    IEnumerator DoFullZoomOut(bool instantly)
    {
        CardView c = fullyZoomedCard;
        fullyZoomedCard = null;
        if (c)
        {
            // A view with no container view zooms out instantly.
            if (!c.containerView)
                instantly = true;

            c.FullZoomOut(instantly);
        }
        yield break;
    }

    /// <summary>
    /// Ends the combat zoom on cards no longer in combat, rebuilds combatCards from
    /// Game.CardsInCombat, closes the hold and full zooms, then runs DoCombatView.
    /// </summary>
    public static IEnumerator CombatView()
    {
        var cardsInCombat = Game.CardsInCombat;

        if (instance.combatCards != null)
        {
            foreach (CardView c in instance.combatCards)
            {
                if (c && !cardsInCombat.Contains(c.Card))
                {
                    c.EndCombatZoom();
                }
            }
        }
        instance.combatCards.Clear();

        foreach (Card c in cardsInCombat)
        {
            instance.combatCards.Add(c.view);
        }

        if (zoomedCard)
            zoomedCard.ZoomOut();
        FullZoom(null, true);
        lastClickedCard = null;
        zoomedCard = null;
        yield return instance.StartCoroutine(instance.DoCombatView());
    }

    /// <summary>
    /// The first card zooms with true and the second with false; cards past the second are not
    /// zoomed. combatCards needs at least one entry, because index 0 is read directly. CARD_ZOOMED
    /// is announced 0.6 seconds later.
    /// </summary>
    IEnumerator DoCombatView()
    {
        combatMode = true;
        if (combatCards.Count == 1)
        {
            combatCards[0].StartCoroutine(combatCards[0].CombatZoom(true));
        }
        else
        {
            combatCards[0].StartCoroutine(combatCards[0].CombatZoom(true));
            combatCards[1].StartCoroutine(combatCards[1].CombatZoom(false));
        }

        yield return new WaitForSeconds(0.6f);

        NotificationCenter.Announce(Notification.CARD_ZOOMED, combatCards);

    }


    /// <summary>
    /// Skips destroyed views and views without a card or container. combatCards is kept until the
    /// next CombatView clears it.
    /// </summary>
    public void EndCombatView()
    {
        combatMode = false;
        foreach (CardView c in combatCards)
        {
            if (!c || !c.Card || !c.containerView)
                continue;
            c.EndCombatZoom();
        }

        NotificationCenter.Announce(Notification.CARD_ZOOMED, combatCards);

    }

    /// <summary>
    /// Moves each division's lane to the top-view slot of its relative order, so the active
    /// division takes slot 0. Hands and division containers snap only when time is zero.
    /// </summary>
    public void SetupBoard(float time = 0f)
    {
        gameCamera.cycleIndex = 0;

        OrderDivisions();
        gameCamera.gameObject.SetActive(true);

        gameCamera.SwitchMode(CameraMode.TOP);

        for (int i = 0; i < relativeOrderDivisions.Count; i++)
        {
            var d = relativeOrderDivisions[i];

            d.lane.MoveTransform(time, Vector3.zero, Quaternion.identity, laneHolders[i]);
            d.lane.ToggleDivisionPanel(false);

            inGameUI.LaneMode(false);

            if (time == 0)
            {
                d.hand.view.MoveTransform(time, Vector3.zero, Quaternion.identity, handHolders[i], Vector3.one);
                d.divisionContainer.view.MoveTransform(time, Vector3.zero, Quaternion.identity, d == Division.activeDivision ? currentDivisionHolder : divisionHolders[i], Vector3.one);
            }
        }
    }

    /// <summary>
    /// Stops a second rotation from starting while one is still moving.
    /// </summary>
    bool rotatingDivisions = false;
    /// <summary>
    /// Turns the target's index into the shorter direction. With 4 divisions, index 3 becomes -1
    /// (one step the other way), index 2 stays 2, and index 0 does nothing.
    /// </summary>
    public void RotateDivisions(Division targetDivision, float length = 0.75f)
    {
        if (rotatingDivisions)
            return;
        int times = game.divisions.IndexOf(targetDivision);

        if (times < 0)
        {
            Debug.LogError("Division not found");
            return;
        }
        int oppTimes = times;
        if (times > game.divisions.Count / 2)
        {
            oppTimes -= game.divisions.Count;
        }
        StartCoroutine(DoRotateDivision(oppTimes, length));
    }

    /// <summary>
    /// Each step moves every division's views one slot, waits for the move, then rotates
    /// game.divisions itself and makes its new first entry the active division. times moves toward
    /// zero by dir.
    /// </summary>
    IEnumerator DoRotateDivision(int times, float length)
    {
        if (times == 0)
            yield break;
        int dir = times > 0 ? -1 : +1;

        rotatingDivisions = true;

        while (times != 0)
        {
            for (int i = 0; i < game.divisions.Count; i++)
            {
                var d = game.divisions[i];
                // The modulo can be negative in C#, hence the correction. With 3 divisions and dir
                // = -1, index 0 maps to 2, 1 to 0 and 2 to 1.
                int j = (i + dir) % game.divisions.Count;
                if (j < 0)
                    j += game.divisions.Count;

                if (gameCamera.mode == CameraMode.TOP)
                {
                    d.lane.MoveTransform(length, Vector3.zero, Quaternion.identity, laneHolders[j]);
                }

                d.hand.view.transform.Rotate(0f, dir * 0.5f, 0f);
                d.hand.view.MoveTransform(length, Vector3.zero, Quaternion.identity, handHolders[j], Vector3.one);
                d.container.view.transform.Rotate(0f, dir, 0f);
                d.container.view.MoveTransform(length, Vector3.zero, Quaternion.identity, game.divisions[j] == Division.activeDivision ? currentDivisionHolder : divisionHolders[j]);
            }

            inGameUI.EnableDivisionPanel(false, zoomTime);

            yield return new WaitForSeconds(length);


            if (dir < 0)
            {
                Division temp = game.divisions[0];
                game.divisions.RemoveAt(0);
                game.divisions.Add(temp);
            }
            else
            {
                var temp = game.divisions[game.divisions.Count - 1];
                game.divisions.Remove(temp);
                game.divisions.Insert(0, temp);
            }

            // Panel i shows division i + 1, so the active division has no panel, and
            // divisionPanels needs at least count - 1 entries.
            for (int i = 0; i < game.divisions.Count - 1; i++)
            {
                inGameUI.divisionPanels[i].Division = game.divisions[i + 1];
            }
            Division.activeDivision = game.divisions[0];

            times += dir;
        }

        rotatingDivisions = false;
        inGameUI.EnableDivisionPanel(true, 0.3f);
    }

    /// <summary>
    /// Places the lanes by game.orderedDivisions onto combatHolders under the lane camera, so
    /// combatHolders needs an entry for each division.
    /// </summary>
    private void SetupDeploy(float time = 1f)
    {
        gameCamera.SwitchMode(CameraMode.LANE);
        for (int i = 0; i < game.orderedDivisions.Count; i++)
        {
            Division d = game.orderedDivisions[i];

            d.lane.MoveTransform(time, Vector3.zero, Quaternion.identity, combatHolders[i]);
            d.lane.ToggleDivisionPanel(true);

            inGameUI.LaneMode(true);
        }
    }

    /// <summary>
    /// An open browser is closed first and nothing else happens. Otherwise the view toggles between
    /// top and lane layouts with a 0.5 second move.
    /// </summary>
    public void SwitchViews()
    {
        if (browsingMode)
        {
            EndBrowsing();
            return;
        }

        gameCamera.cycleIndex = 0;
        if (gameCamera.mode == CameraMode.TOP)
        {
            SetupDeploy(.5f);
        }
        else
        {
            SetupBoard(.5f);
        }
    }

    public void CycleView()
    {
        gameCamera.CycleView();
    }

    /// <summary>
    /// A card that is already highlighted is ignored. A new one is revealed, made interactable and
    /// added, then the whole row is laid out again.
    /// </summary>
    private void AddHighlightedHiveCard(Card enemy)
    {
        if (highlightedHiveCards.Contains(enemy))
            return;

        enemy.revealed = true;
        enemy.view.interactable = true;

        highlightedHiveCards.Add(enemy);

        UpdateHighlightedHiveCardsPosition();

    }

    private void UpdateHighlightedHiveCardsPosition()
    {
        var cam = instance.gameCamera;
        Vector3 screenPosition = new Vector3();

        // At 1920 × 1080, ratioFix is 1 and the cards sit at 90%, 75% and 60% of the width. At
        // 1024 × 768, ratioFix is about 1.33, so the spacing grows to 20%.
        float ratioFix = 1.777778F / ((float)Screen.width / (float)Screen.height);

        for (int i = 0; i < highlightedHiveCards.Count; i++)
        {
            // Each later card is a little closer to the camera, so cards overlap in a fixed order.
            screenPosition.z = 133.33334F - (i * 0.1F);
            screenPosition.x = Screen.width * (0.9F - i * 0.15F * ratioFix);
            screenPosition.y = Screen.height * (0.31F);
            Vector3 pos = cam.GetComponent<Camera>().ScreenToWorldPoint(screenPosition);
            pos = cam.transform.InverseTransformPoint(pos);
            Quaternion rot = Quaternion.Euler(-90, 0, 0);

            // The position is converted into the camera's local space and passed with the camera
            // transform, so the row keeps its place on screen.
            highlightedHiveCards[i].view.MoveTransform(0.6F, pos, rot, cam.transform, Vector3.one *0.6666667f);
        }
    }

    /// <summary>
    /// Routes each subscribed notification. Most payloads are a PhotonView or an array whose first
    /// entry refers to the card involved.
    /// </summary>
    public void Notify(Notification n, object data)
    {
        if (n == Notification.PHASE_STARTED)
        {
            //Game is over
            if (Game.round > 9)
            {
                return;
            }

            GamePhase phase = (GamePhase)data;

            // Solo games other than the tutorial save at DEPLOY, at COMBAT, and at DRAW from round
            // 2. A failed save is logged and phase handling continues.
            if (Game.soloPlay && !(Game.instance is TutorialGame))
            {
                if (phase == GamePhase.DEPLOY ||
                    phase == GamePhase.COMBAT ||
                    (phase == GamePhase.DRAW && Game.Round > 1)) //Only save at round 2 onwards at DRAW
                {
                    try
                    {
                        Game.instance.currentPhaseState = new Game.GameState(Game.instance);

                        XenoShyftApp.instance.SaveGame(Game.instance.currentPhaseState);
                    }
                    catch(System.Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }

            if (phase == GamePhase.ACQUIRE)
            {
                SetupBoard(1f);
                // Rounds 4 and 7 play the new-wave line instead of the acquire line.
                if (Game.round == 4 || Game.round == 7)
                {
                    SoundManager.PlayVO(newWaveAudio);
                }
                else
                {
                    SoundManager.PlayVO(acquireAudio);
                }
            }

            if (phase == GamePhase.DEPLOY)
            {
                SoundManager.PlayVO(deployAudio);
                SetupDeploy();
                // Entering DEPLOY or COMBAT empties both undo stacks, so earlier moves cannot be
                // undone in the new phase.
                ClearUndo();
            }

            if (phase == GamePhase.COMBAT)
            {
                SoundManager.PlayVO(combatAudio);
                SetupDeploy();
                ClearUndo();
            }

            if (phase == GamePhase.WRAP_UP)
            {
                OrderDivisions();
                EndCombatView();

                // In multiplayer the player auto-readies when their own hand and lane are empty;
                // in solo play, only when every division's are.
                if (!Game.soloPlay)
                {
                    if ((activeDivision.hand.Count == 0) && (activeDivision.lane.IsEmpty))
                        Xenoshyft.Player.Ready = true;
                }
                else
                {
                    bool allHandsEmpty = true;
                    foreach (var d in game.divisions)
                    {
                        if (d.hand.Count > 0 || !d.lane.IsEmpty)
                        {
                            allHandsEmpty = false;
                            break;
                        }
                    }
                    if (allHandsEmpty)
                        Xenoshyft.Player.Ready = true;
                }
            }

            if (phase == GamePhase.GAME_START || phase == GamePhase.DRAW)
            {
                if (!targetingAbility)
                {
                    // Auto-readies when nothing is targeting and the queue is empty or holds only
                    // a MilitiaSpawn. The same check after ABILITY_PLAYED and ABILITY_CANCELED
                    // readies the player once the last ability is done.
                    if (triggeredAbilities.Count < 1 || (triggeredAbilities.Count == 1 && triggeredAbilities[0] is MilitiaSpawn))
                        Xenoshyft.Player.Ready = true;
                        
                }
            }
        }
        else if (n == Notification.COMBAT_PHASE_STARTED)
        {
            CombatPhase phase = (CombatPhase)data;
            if (phase == CombatPhase.ADVANCEMENT)
                EndCombatView();
        }
        else if (n == Notification.ABILITY_PLAYED)
        {
            // The payload is the card's PhotonView and the index of the ability within the card's
            // triggered abilities.
            object[] _data = (object[])data;
            Card c = ((PhotonView)_data[0]).GetComponent<Card>();
            StartCoroutine(CardIsCasting(c, (int)_data[1]));

            if (Game.currentPhase == GamePhase.GAME_START || Game.currentPhase == GamePhase.DRAW)
            {

                if (!targetingAbility)
                {
                    if (triggeredAbilities.Count < 1 || (triggeredAbilities.Count == 1 && triggeredAbilities[0] is MilitiaSpawn))
                        Xenoshyft.Player.Ready = true;
                        
                }
            }
        }
        else if (n == Notification.ABILITY_CANCELED)
        {
            CardView.EndCastingAnimations();

            if (Game.currentPhase == GamePhase.GAME_START || Game.currentPhase == GamePhase.DRAW)
            {

                if (!targetingAbility)
                {
                    if (triggeredAbilities.Count < 1 || (triggeredAbilities.Count == 1 && triggeredAbilities[0] is MilitiaSpawn))
                        Xenoshyft.Player.Ready = true;
                        
                }
            }
        }
        else if (n == Notification.ABILITY_TRIGGERED)
        {
            object[] _data = (object[])data;
            Card c = ((PhotonView)_data[0]).GetComponent<Card>();
            
            // Only abilities of this player's division are queued, except in solo play, where
            // every division's are. Abilities that need targets or an option unready the player so
            // the phase waits.
            if (c.Owner == activeDivision || Game.soloPlay)
            {
                Ability ability = (c.triggeredAbilities[(int)_data[1]]);

                // if it's an item equipped to an alien trooper, don't do anything, we'll process it if the item is later resolved on the hand
                if (c.type == CardType.ITEM && ability.numTargets != 0)
                {
                    ItemCard item = c as ItemCard;
                    if (item.IsEquipment && item.equipee && item.equipee.type != CardType.NORTEC_TROOP)
                    {
                        return;
                    }
                }

                if (c.previousContainer is HiveContainer)
                    return; // never automatically play an ability of a revealed hive card

                Debug.LogFormat("My ability '{0}' triggered, adding to triggereds", ability.name);

                triggeredAbilities.Add(ability);

                if (ability.numTargets != 0 || ability.optionalResolution)
                    Xenoshyft.Player.Ready = false;

            }
        }
        else if (n == Notification.GAME_OVER || n == Notification.VICTORY)
        {

            // Counts the game, deletes the solo save, shows the result dialog, and records the
            // result in the stats and analytics.
            AchievementManager.IncrementStat("TotalGames");

            Debug.Log("Notification Game OVER received");
            
            if (Game.soloPlay)
                XenoShyftApp.instance.DeleteSaveFile();

            victoryBox = Resources.Load<VictoryDialog>("UI/VictoryDialog");
            
            gameObject.SetActive(false);
            inGameUI.canvas.planeDistance = 50f;
            gameObject.SetActive(true);

            victoryBox = Instantiate<VictoryDialog>(victoryBox);
            bool victory = n == Notification.VICTORY;


            victoryBox.SetVictory(victory);

            if (victory)
            {
                AchievementManager.IncrementStat("Victories");

            }
            else
            {
                AchievementManager.IncrementStat("Losses");
                

            }

            // Win and loss counts are stored only when the stats have been loaded.
            if (NordadexManager.instance.stats != null)
            {
                if (victory)
                    NordadexManager.instance.stats.Victories++;
                else
                    NordadexManager.instance.stats.Losses++;
                
                NordadexManager.instance.SaveStats();
            }

            TorsaNix.Foundation.CoreApplication.Instance.AnalyticsManager.MatchStop(game, victory ? "victory" : "defeat");
        }
        else if (n == Notification.DIVISION_REMOVED)
        {
            OrderDivisions();
            inGameUI.InitDivisionPanels();
        }
        else if (n == Notification.HIVE_CARD_HIGHLIGHTED)
        {

            object[] _data = (object[])data;
            Card highlightedCard = (_data[0] as PhotonView).GetComponent<Card>();
            AddHighlightedHiveCard(highlightedCard);
            EndCombatView();
        }
        else if (n == Notification.CARD_BURNED)
        {
            // This payload is the PhotonView itself, not an array.
            Card burnedCard = ((PhotonView)data).GetComponent<Card>();

            if (highlightedHiveCards.Contains(burnedCard))
            {
                highlightedHiveCards.Remove(burnedCard);
                UpdateHighlightedHiveCardsPosition();
            }
        }
        else if (n == Notification.CARD_ACQUIRED)
        {
            // The payload holds the card's view id, the division's view id and a flag. A pending
            // request moves to acquiredCards only when the flag is set. An unknown card with the
            // flag is recorded with its previous container. In every case the view settles into
            // the active hand.
            object[] _data = (object[])data;
            NortecCard card = PhotonView.Find((int)_data[0]).GetComponent<NortecCard>();
            Division resourceOwner = PhotonView.Find((int)_data[1]).GetComponent<Division>();
            bool otherDivision = (bool)_data[2];

            int foundCard = pendingCards.FindIndex(u => u.card == card);
            if (foundCard >= 0)
            {
                if (otherDivision)
                {
                    acquiredCards.Add(pendingCards[foundCard]);
                }

                pendingCards.RemoveAt(foundCard);
            }
            else if (otherDivision)
            {
                acquiredCards.Add(new UndoData(card, card.previousContainer));
            }
            card.view.StopDragging(Division.activeDivision.hand.view);
        }
        else if (n == Notification.CARD_ACQUIRE_CANCELED)
        {
            object[] _data = (object[])data;
            NortecCard card = PhotonView.Find((int)_data[0]).GetComponent<NortecCard>();
            CardContainer previousContainer = PhotonView.Find((int)_data[1]).GetComponent<CardContainer>();

            // The card is moved back locally, and any undo or pending entry for it is dropped.
            activeDivision.hand.RemoveCard(card);
            previousContainer.AddCard(card);


            int foundCard = acquiredCards.FindIndex(u => u.card == card);
            if (foundCard >= 0)
            {
                acquiredCards.RemoveAt(foundCard);
            }
            foundCard = pendingCards.FindIndex(u => u.card == card);
            if (foundCard >= 0)
            {
                pendingCards.RemoveAt(foundCard);
            }

        }
        else if (n == Notification.CARD_PLAYED)
        {
            Card c = (data as PhotonView).GetComponent<Card>();

            // Hive cards are ignored. Other cards become interactable again and leave
            // pendingCards.
            if (c.type == CardType.HIVE)
                return;

            c.view.interactable = true;
            int foundCard = pendingCards.FindIndex(undo => undo.card == c);
            if (foundCard >= 0)
            {
                pendingCards.RemoveAt(foundCard);
            }

            // For an item with an alternate card, the undo entry refers to the alternate.
            if (c.alternateCard && c.type == CardType.ITEM)
                c = c.alternateCard;

            var previousContainer = c.previousContainer;
            if (previousContainer.type == ContainerType.HAND)
            {
                var hc = previousContainer as HandContainer;
                // Only plays from a hand controlled by the local player can be undone.
                if (hc.owner.controller == Xenoshyft.Player.localPlayer)
                {
                    deployedCards.Add(new UndoData(c, c.previousContainer));
                }

                bool clearUndoData = (c.id == CardID.MED_BOT || c.id == CardID.EX_MED_BOT) && Game.wave >= 2 //nurse bots in wave 2 and 3 don't have an effect
                      && hc.owner.id == CardID.MED_BAY;
                if (clearUndoData)
                    ClearUndo();
            }
        }
        else if (n == Notification.CARD_PLAY_CANCELED)
        {
            NortecCard c = ((PhotonView)data).GetComponent<NortecCard>();
            c.view.interactable = true;

            // MoveToContainer(false) sends the view back to its container after the rejected play.
            int foundCard = pendingCards.FindIndex(undo => undo.card == c);
            if (foundCard >= 0)
            {
                pendingCards.RemoveAt(foundCard);
            }

            c.view.MoveToContainer(false);
        }
    }

    /// <summary>
    /// Triggered abilities without targets skip the animation; an index of -1 or a hive card skips
    /// that lookup. Otherwise the combat view closes and the cast animation plays, followed by a
    /// 0.5 second pause.
    /// </summary>
    IEnumerator CardIsCasting(Card c, int abilityIndex)
    {
        if (abilityIndex != -1 && c.type != CardType.HIVE)
        {
            TriggeredAbility ability = c.triggeredAbilities[abilityIndex] as TriggeredAbility;

            if (ability && ability.numTargets == 0)
            {
                yield break;
            }
        }

        if (combatMode)
        {
            EndCombatView();
        }

        yield return c.view.StartCoroutine(c.view.ClientCastAnimation());
        yield return new WaitForSeconds(0.5f);
        CardView.EndCastingAnimations(c.view);
    }

    /// <summary>
    /// Starts from force, lets the phase rules turn control off, then turns it back on for any
    /// player who is not ready. With force false it always returns false. For example, in DRAW with
    /// nothing queued, a ready player is locked and a player who is not ready is not.
    /// </summary>
    public bool ControlEnabled(bool force = true)
    {
        bool controlEnabled = force;
        switch (Game.currentPhase)
        {
            case GamePhase.PRE_GAME:
                controlEnabled = false;
                break;

            case GamePhase.DRAW:
                if (!targetingAbility && triggeredAbilities.Count < 1)
                {
                    controlEnabled = false;
                }
                break;

            case GamePhase.ACQUIRE:
                if (pendingCards.Count > 0)
                    controlEnabled = false;
                break;

            case GamePhase.GAME_START:
                if (!targetingAbility && triggeredAbilities.Count < 1)
                {
                    controlEnabled = false;
                }
                break;

            case GamePhase.COMBAT:

                switch (Game.combatPhase)
                {
                    case CombatPhase.ADVANCEMENT:
                    case CombatPhase.WRAP_UP:
                        controlEnabled = false;

                        break;

                    case CombatPhase.FIGHT:
                        if (!targetingAbility && Xenoshyft.Player.Ready)
                        {
                            controlEnabled = false;
                        }
                        break;
                }

                break;
        }

        if (!Xenoshyft.Player.Ready && force)
            controlEnabled = true;

        inGameUI.EnableControls(controlEnabled);

        return controlEnabled;
    }

    void RearrangeCombatHolders()
    {
        // Each holder is recreated and its children are moved to the new holder at its origin. The
        // children are detached first, so destroying the old holder does not take them with it.
        for (int i = 0; i < combatHolders.Length; i++)
        {
            List<Transform> cards = new List<Transform>();
            if (combatHolders[i])
            {
                while (combatHolders[i].childCount > 0)
                {
                    Transform t = combatHolders[i].GetChild(0);
                    t.parent = null;
                    cards.Add(t);
                }
                Destroy(combatHolders[i].gameObject);
            }

            combatHolders[i] = new GameObject("CombatHolder" + i).transform;

            foreach (Transform t in cards)
            {
                t.parent = combatHolders[i];
                t.localPosition = Vector3.zero;
            }
            combatHolders[i].parent = transform;
            combatHolders[i].position = combatLaneHolders[i].position;
        }

        // One division uses the middle lane position, and two divisions sit at the midpoints
        // between lanes 0–1 and 1–2, so combatLaneHolders needs at least three entries.
        switch (game.divisions.Count)
        {
            case 1:
                combatHolders[0].position = combatLaneHolders[1].position;
                break;
            case 2:
                combatHolders[0].position = (combatLaneHolders[0].position + combatLaneHolders[1].position) / 2;
                combatHolders[1].position = (combatLaneHolders[1].position + combatLaneHolders[2].position) / 2;
                break;
            default:
                break;
        }

        // Each of GRAFTING and PSYCHOGENICS that is present pushes division i back by 15 × (i +
        // 1). With both present, division 0 moves back 30 and division 1 moves back 60. The lane
        // camera's minimum Z is widened to match.
        int offenseBonuses = 0;
        foreach (Expansion expansion in Game.instance.Expansions)
        {
            if (expansion.id == ExpansionID.GRAFTING || expansion.id == ExpansionID.PSYCHOGENICS)
            {
                offenseBonuses++;
            }
        }

        if (offenseBonuses > 0)
        {
            for (int i = 0; i < game.divisions.Count; i++)
            {
                combatHolders[i].position += Vector3.back * offenseBonuses * (i + 1) * 15f;
            }

            foreach (var camBounds in gameCamera.bounds)
            {
                if (camBounds.mode == CameraMode.LANE)
                {
                    camBounds.bounds.minZ = -610f;
                }
            }
        }

    }

    void OnDestroy()
    {
        NotificationCenter.RemoveListener(this);
        NordadexManager.instance.OnInvitationRecieved -= OnInvitationRecieved;
    }
    /// <summary>
    /// Photon callback. It shows an informational dialog that only dismisses.
    /// </summary>
    void OnPhotonPlayerDisconnected(PhotonPlayer oldPlayer)
    {
        DialogBox db = Resources.Load<DialogBox>("UI/DialogBox");
        db = Instantiate<DialogBox>(db);
        db.title.text = "ERROR";
        db.title.color = Color.red;


        int numPlayers = game.divisions.Count;
        if (!PhotonNetwork.isMasterClient)
            numPlayers++;


        db.text.text = "Player " + oldPlayer.name + " disconnected.\nTheir Division and lane will be destroyed, the base will suffer damage proportional to the number of players.";

        db.Click += (DialogBox dialogBox, UnityEngine.UI.Button buttonClicked) =>
        {
            dialogBox.Dismiss();
        };
    }

    /// <summary>
    /// Set before leaving a room on purpose, so OnLeftRoom shows no disconnect dialog.
    /// </summary>
    bool quitting;
    /// <summary>
    /// Photon callback. Unless the player is quitting or the game is over, it shows a dialog that
    /// returns to the main menu when clicked.
    /// </summary>
    void OnLeftRoom()
    {
        if (quitting || Game.currentPhase == GamePhase.GAME_OVER)
            return;

        DialogBox db = Resources.Load<DialogBox>("UI/DialogBox");
        db = Instantiate<DialogBox>(db);
        db.title.text = "ERROR";
        db.title.color = Color.red;

        db.text.text = "You have been disconnected, please check your internet connection and try again.";

        db.Click += (DialogBox dialogBox, UnityEngine.UI.Button buttonClicked) =>
        {
            dialogBox.Dismiss();
            AppController.LoadMainMenu();
        };
    }

    public event System.Action OnQuit;

    public static void Quit()
    {
        // Button index 1 is CONFIRM, which HandleQuit checks.
        DialogBox.ShowDialog(new string[] { "CANCEL", "CONFIRM" }, "WARNING", instance.HandleQuit, Color.red, "Are you sure you want to quit?");
    }

    void HandleQuit(DialogBox dialogBox, UnityEngine.UI.Button buttonClicked)
    {
        dialogBox.Dismiss();

        // On confirm it marks quitting, raises OnQuit, reports the quit to analytics, leaves the
        // room and loads the main menu.
        if (dialogBox.buttons.IndexOf(buttonClicked) == 1)
        {
            instance.quitting = true;

            if (OnQuit != null)
                OnQuit();

            TorsaNix.Foundation.CoreApplication.Instance.AnalyticsManager.MatchStop(game, "quit");

            PhotonNetwork.LeaveRoom();
            AppController.LoadMainMenu();
        }
    }

    /// <summary>
    /// Only one invitation dialog exists at a time; invitations that arrive while it is open are
    /// ignored.
    /// </summary>
    DialogBox invitationDialog;
    void OnInvitationRecieved(GameInvitation invitation)
    {
        if (!invitationDialog)
        {
            ShowGameInvitation(invitation);
        }
    }

    public void ShowGameInvitation(GameInvitation invitation)
    {
        string message = string.Format("{0} INVITED YOU TO PLAY A NEW GAME. DO YOU WANT TO QUIT THE CURRENT AND JOIN THE NEW ONE?", invitation.senderName);
        invitationDialog = DialogBox.ShowDialog(
        new string[] { "ACCEPT", "REJECT" },
        "GAME INVITATION", (box, button) =>
        {
            box.Dismiss();
            // ACCEPT (index 0) leaves the game and accepts. REJECT sends a rejection and checks
            // for further pending invitations, which can open the next dialog.
            if (box.buttons.IndexOf(button) == 0)
            {
                instance.quitting = true;
                PhotonNetwork.LeaveRoom();
                AppController.LoadMainMenu();
                NordadexManager.instance.AcceptInvitationInGame(invitation);
            }
            else
            {
                NordadexManager.instance.SendRejectMessage(invitation);
                NordadexManager.instance.CheckPendingInvitations();
            }
        },
        Color.yellow, message);
    }
}
