/*
 * Runs one networked match of a cooperative card game over Photon, from lobby to victory or
 * defeat. The master client creates a shared Game scene object, and every client's
 * OnPhotonInstantiate unpacks the same settings (expansions, enemy type, difficulty) from its
 * instantiation data. StartGame then gives every player a division, loads the level, builds the
 * board and decks, and steps through game phases and per-division combat sub-phases. Phase, wave,
 * round, base HP and the decks are static, so they are shared through Game.instance, and
 * OnPhotonSerializeView streams the counters from the owner to the other clients. The game only
 * moves on when CheckGameState, on the master, finds every player ready, no ability pending and no
 * fight coroutine running. GameState snapshots all of this so a game can be saved and later
 * resumed in LOAD mode.
 */
using TorsaNix.Foundation;
using TorsaNix.Network;
using ExitGames.Client.Photon;
using ExtensionMethods;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using Player = Xenoshyft.Player;

/// <summary>
/// The one networked match controller, reached through the static instance set in
/// OnPhotonInstantiate; it also receives the NotificationCenter events it registers for in
/// RPC_StartGame through Notify.
/// </summary>
[RequireComponent(typeof(PhotonView))]
public class Game : Photon.MonoBehaviour, IEventListener {
    #region GAME STATE

    /// <summary>
    /// Static backing field for currentPhase; assigning through the property logs each transition,
    /// writing here directly does not. As a static it outlives a Game object, so
    /// OnPhotonInstantiate resets it at the start of each match.
    /// </summary>
    public static GamePhase _currentPhase = GamePhase.PRE_GAME;
    /// <summary>
    /// Backing field for combatPhase, the sub-phase within COMBAT for the division at
    /// orderedDivisions[currentDivision].
    /// </summary>
    public static CombatPhase _combatPhase = CombatPhase.REVEAL;
    /// <summary>
    /// Wave and round are static and are changed through the Wave and Round properties, which send
    /// RPCs to all clients. hiveDecks, bossDecks and troopDecks are indexed by wave - 1.
    /// </summary>
    public static int wave = 1;
    public static int round = 1;
    /// <summary>
    /// Replaced in OnPhotonInstantiate by (int)difficulty and then recomputed in SetupGame as
    /// (int)difficulty times the number of divisions; a value of 0 or less ends the game in
    /// CheckGameState.
    /// </summary>
    public static int baseHP = 15;

    /// <summary>
    /// Serializable snapshot of a whole match: counters, divisions, deck contents and the item bag.
    /// It is used to resume a game through LoadGame and to compare two states field by field.
    /// </summary>
    [System.Serializable]
    public class GameState : System.IEquatable<GameState> {
        /// <summary>
        /// Reads the static counters, the static decks and the given game's instance fields, so
        /// every static deck must already exist and game.room must be set. Each list holds freshly
        /// built State objects or IDs rather than the live containers.
        /// </summary>
        public GameState(Game game) {
            allowedExpansions = new List<ExpansionID>();
            foreach (Expansion e in game.expansions) {
                allowedExpansions.Add(e.id);
            }

            currentPhase = Game.currentPhase;
            combatPhase = Game.combatPhase;
            wave = Game.wave;
            round = Game.round;
            baseHP = Game.baseHP;
            difficulty = game.difficulty;
            enemyType = game.enemyType;
            firstDivision = game.firstDivision;
            currentDivision = game.currentDivision;

            // LoadGame later reopens a room under this same name.
            gameName = game.room.name;

            divisions = new List<Division.DivisionState>();
            foreach (Division d in game.divisions) {
                divisions.Add(new Division.DivisionState(d));
            }

            // Only division IDs are stored; Game.LoadState turns them back into Division objects
            // by searching the live divisions list.
            orderedDivision = new List<CardID>();
            foreach (Division d in game.orderedDivisions) {
                orderedDivision.Add(d.id);
            }

            hiveDecks = new List<CardIDContainer.State>();
            foreach (CardIDContainer d in Game.hiveDecks) {
                hiveDecks.Add(new CardIDContainer.State(d));
            }

            bossDecks = new List<CardIDContainer.State>();
            foreach (CardIDContainer d in Game.bossDecks) {
                bossDecks.Add(new CardIDContainer.State(d));
            }

            itemDecks = new List<CardContainer.State>();
            foreach (DashboardDeck d in Game.itemDecks) {
                itemDecks.Add(new CardContainer.State(d));
            }

            troopDecks = new List<CardContainer.State>();
            foreach (DashboardDeck d in Game.troopDecks) {
                troopDecks.Add(new CardContainer.State(d));
            }

            // Reads the static heroicTroopsDeck directly, in the same way the other decks are read
            // through Game.
            heroicDeck = new CardContainer.State(heroicTroopsDeck);
            weatherDeck = new CardContainer.State(Game.weatherDeck);
            // new List copies the IDs, so later draws from game.itemsBag do not change the
            // snapshot.
            itemsBag = new List<CardID>(game.itemsBag);
        }

        public List<ExpansionID> allowedExpansions;

        public GamePhase currentPhase;
        public CombatPhase combatPhase;
        /// <summary>
        /// The constructor always overwrites these initial values.
        /// </summary>
        public int wave = 1;
        public int round = 1;
        public int baseHP = 15;
        public GameDifficulty difficulty;
        public EnemyType enemyType;
        public int firstDivision;
        public int currentDivision;
        public string gameName;

        public List<Division.DivisionState> divisions;
        public List<CardID> orderedDivision;

        public List<CardIDContainer.State> hiveDecks;
        public List<CardIDContainer.State> bossDecks;
        public List<CardContainer.State> itemDecks;
        public List<CardContainer.State> troopDecks;
        public CardContainer.State heroicDeck;
        public CardContainer.State weatherDeck;
        public List<CardID> itemsBag;

        /// <summary>
        /// Compares in a fixed order and stops at the first group that differs, logging that
        /// group's name through Debug.LogError. Because of this a false result can be traced to one
        /// field. enemyType and gameName are not part of the comparison, and every list must be
        /// non-null on both sides.
        /// </summary>
        public bool Equals(GameState other) {
            if (other == null) {
                return false;
            }

            // SequenceEqual is order-sensitive: the same expansions listed in a different order
            // count as unequal.
            if (!allowedExpansions.SequenceEqual(other.allowedExpansions)) {
                Debug.LogError("allowedExpansions");
                return false;
            }

            if (currentPhase != other.currentPhase || combatPhase != other.combatPhase) {
                Debug.LogError("phase");
                return false;
            }

            if (wave != other.wave
            || round != other.round
            || baseHP != other.baseHP
            || difficulty != other.difficulty
            || firstDivision != other.firstDivision
            || currentDivision != other.currentDivision) {
                Debug.LogError("other");
                return false;
            }

            // The index loop reports which division differs first; the SequenceEqual that follows
            // also catches a length mismatch, which the loop alone misses because it stops at the
            // shorter list.
            for (int i = 0; i < divisions.Count && i < other.divisions.Count; i++) {
                if (!divisions[i].Equals(other.divisions[i])) {
                    Debug.LogError("divisions " + i);
                    return false;
                }
            }
            if (!divisions.SequenceEqual(other.divisions)) {
                Debug.LogError("divisions");
                return false;
            }
            if (!orderedDivision.SequenceEqual(other.orderedDivision)) {
                Debug.LogError("orderedDivision");
                return false;
            }
            if (!hiveDecks.SequenceEqual(other.hiveDecks)) {
                Debug.LogError("hiveDecks");
                return false;
            }
            if (!bossDecks.SequenceEqual(other.bossDecks)) {
                Debug.LogError("bossDecks");
                return false;
            }

            if (!itemDecks.SequenceEqual(other.itemDecks)) {
                Debug.LogError("itemDecks");
                return false;
            }
            // Same pattern as the divisions: locate the first differing troop deck for the log,
            // then use SequenceEqual to catch different counts.
            for (int i = 0; i < troopDecks.Count && i < other.troopDecks.Count; i++) {
                if (!troopDecks[i].Equals(other.troopDecks[i])) {
                    Debug.LogError("troopDecks " + i);
                    return false;
                }
            }
            if (!troopDecks.SequenceEqual(other.troopDecks)) {
                Debug.LogError("troopDecks");
                return false;
            }

            if (!heroicDeck.Equals(other.heroicDeck)) {
                Debug.LogError("heroicDeck");
                return false;
            }

            if (!weatherDeck.Equals(other.weatherDeck)) {
                Debug.LogError("weatherDeck");
                return false;
            }

            if (!itemsBag.SequenceEqual(other.itemsBag)) {
                Debug.LogError("itemsBag");
                return false;
            }

            return true;
        }
    }


    /// <summary>
    /// Set by LoadGame; when true, RPC_SelectDivision does not drop a player's previous division on
    /// a new pick, so one player can hold several.
    /// </summary>
    public static bool soloPlay = false;
    /// <summary>
    /// Picks between branches all through setup and combat: LOAD restores decks from stateToLoad,
    /// NORMAL adds hero troops, TUTORIAL fixes the enemy count and skips bosses.
    /// </summary>
    public static GameStartMode gameStartMode = GameStartMode.NORMAL;
    /// <summary>
    /// Read during setup on the master (SetupGame and the deck coroutines) and on every client in
    /// RPC_SetupGame, which clears it once the restore is finished.
    /// </summary>
    public static GameState stateToLoad = null;

    /// <summary>
    /// Holds the snapshot a loaded game was started from; RPC_SetupGame moves stateToLoad here
    /// before clearing the static.
    /// </summary>
    public GameState currentPhaseState;


    /// <summary>
    /// Sets the static mode and state before creating the room. Setup runs later, once this
    /// client's Game object exists, and reads both statics, so they must be in place first. A
    /// loaded game is always played solo.
    /// </summary>
    public static void LoadGame(GameState state) {
        gameStartMode = GameStartMode.LOAD;
        stateToLoad = state;
        soloPlay = true;
        NetworkManager.CreateRoom(state.gameName, false, false);
    }

    /// <summary>
    /// Restores expansions (through the Expansions setter, which also publishes them to the room on
    /// the master), the counters and the combat order. Phases, decks and division contents are
    /// restored elsewhere during setup, so this covers only part of a GameState. A saved ID with no
    /// matching live division adds null to orderedDivisions.
    /// </summary>
    public void LoadState(GameState state) {
        var newAllowed = new List<Expansion>();
        foreach (ExpansionID id in state.allowedExpansions) {
            newAllowed.Add(ExpansionManager.GetByID(id));
        }
        Expansions = newAllowed;

        wave = state.wave;
        round = state.round;
        baseHP = state.baseHP;
        difficulty = state.difficulty;
        enemyType = state.enemyType;
        firstDivision = state.firstDivision;
        currentDivision = state.currentDivision;

        orderedDivisions = new List<Division>();
        for (int i = 0; i < state.orderedDivision.Count; i++) {
            orderedDivisions.Add(divisions.Find(
                delegate(Division d) { return d.id == state.orderedDivision[i]; } 
            ));
        }
    }

    #endregion

    /// <summary>
    /// Index 0 is the core game, because OnPhotonInstantiate adds the core expansion before any
    /// other.
    /// </summary>
    public static ExpansionID coreGameID { get { return Game.instance.expansions[0].id; } }
    public static Expansion coreGame { get { return Game.instance.expansions[0]; } }

    public ExpansionID CoreGameID {
        get {
            return expansions[0].id;
        }
    }

    /// <summary>
    /// Logs every phase change, so the console shows the whole sequence of phases in the match.
    /// </summary>
    public static GamePhase currentPhase {
        get {
            return Game._currentPhase;
        }
        set {
            Debug.LogFormat("Changing currentPhase from {0} to {1}", Game._currentPhase, value);
            Game._currentPhase = value;
        }
    }

    /// <summary>
    /// Also logs Time.frameCount, so quick sub-phase changes made within one frame can be told
    /// apart.
    /// </summary>
    public static CombatPhase combatPhase {
        get {
            return Game._combatPhase;
        }
        set {
            Debug.LogFormat("COMBAT_PHASE from {0} to {1} ({2})", Game._combatPhase, value, Time.frameCount);
            Game._combatPhase = value;
        }
    }

    /// <summary>
    /// A debugger override wins over everything else. Without one, the weather is the top card of
    /// the weather deck, and an empty or missing deck means Weather.NONE. NextPhase burns the top
    /// card each round after the first, so the next card becomes the current weather.
    /// </summary>
    public static Weather currentWeather {
        get {
            if (XenoDebugger.instance && XenoDebugger.instance.debugWeather != Weather.NONE) {
                return XenoDebugger.instance.debugWeather;
            }

            if (!weatherDeck || weatherDeck.Count <= 0) {
                return Weather.NONE;
            } else {
                return (weatherDeck.TopCard as WeatherCard).cardWeather;
            }
        }
    }

    public EnemyType EnemyType {
        get {
            return enemyType;
        }
    }

    /// <summary>
    /// Element 0 is the core game; SetupGame takes militia, troop cards and weather cards from it.
    /// </summary>
    protected List<Expansion> expansions = new List<Expansion>();

    public GameDifficulty difficulty = GameDifficulty.NORMAL;
    /// <summary>
    /// -1 means no combat order has been chosen yet; the first DRAW phase replaces it with a random
    /// index and each later DRAW moves it forward by one.
    /// </summary>
    public int firstDivision = -1;

    /// <summary>
    /// Indexed by lobby slot; an empty slot is null and is skipped by PlayersReady, ClearReadies
    /// and CheckRoomVisibility.
    /// </summary>
    public Player[] players = new Player[MAX_PLAYERS];
    public List<Division> divisions = new List<Division>(MAX_PLAYERS);

    protected List<CardID> itemsBag = new List<CardID>();

    /// <summary>
    /// A closed slot lowers room.maxPlayers and is skipped when a joining player is given a slot.
    /// </summary>
    private bool[] closedSlots = new bool[MAX_PLAYERS];

    /// <summary>
    /// When true, RPC_AcquireCardRequest neither checks the division's Xenosathem against the card
    /// cost nor charges it.
    /// </summary>
    public bool DEBUG_MODE = false;

    public const int MAX_PLAYERS = 4;

    /// <summary>
    /// Value of 'combatsThisRound' to indicate the card is a wave
    /// </summary>
    public const int WAVE_VALUE = -99;

    /// <summary>
    /// Chooses the base set for the hive decks: HIVE_COMMON for EnemyType.HIVE, AYVON otherwise.
    /// </summary>
    protected EnemyType enemyType;

    /// <summary>
    /// Index into orderedDivisions, not into divisions; RPC_OrderDivisionsForCombat resets it to 0.
    /// </summary>
    public int currentDivision = 0;

    /// <summary>
    /// Captured from PhotonNetwork.room on instantiation; used for the room name, visibility,
    /// maxPlayers and custom properties.
    /// </summary>
    protected Room room;

    public static Game instance = null;

    // Card Decks:
    //
    public static List<CardIDContainer> hiveDecks = null;
    /// <summary>
    /// Boss decks are indexed by wave in the same way as the hive decks; StartCombat draws from
    /// bossDecks[wave - 1] only on the third round of each wave.
    /// </summary>
    public static List<CardIDContainer> bossDecks = null;
    /// <summary>
    /// The item dashboard slots. The first initialItemDecks slots in SetupItemDecks are reserved,
    /// or filled with starting and debug items, before the rest are filled from the shuffled
    /// itemsBag.
    /// </summary>
    public static List<DashboardDeck> itemDecks = null;
    /// <summary>
    /// Indexed by wave - 1; in ACQUIRE each division takes the top card of the deck for the current
    /// wave.
    /// </summary>
    public static List<DashboardDeck> troopDecks = null;
    public static CardContainer heroicTroopsDeck = null;
    /// <summary>
    /// Its top card decides currentWeather.
    /// </summary>
    public static CardContainer weatherDeck = null;

    /// <summary>
    /// Current order of divisions for Combat phase, made by OrderDivisionsForCombat()
    /// </summary>
    public List<Division> orderedDivisions = null;

    /// <summary>
    /// Enemy that was Revealed in the Current Division's lane during the Reveal Phase.  (Used to check if the card is still there during the Fight phase.)
    /// </summary>
    public static Card revealedEnemy = null;

    /// <summary>
    /// True while Reveal, Fight, Advancement or Overrun is still animating or resolving;
    /// NextCombatPhase returns straight away while it is set, so the sub-phase cannot move on in
    /// the middle of an action.
    /// </summary>
    protected bool pauseCheck = false;

    #region INITIALIZTION

    public Game() {

    }

    /// <summary>
    /// Sends null instantiation data, so OnPhotonInstantiate logs an error and keeps the default
    /// expansions and difficulty. instance must already be set when InstantiateSceneObject returns,
    /// because CreateLocalPlayer is called on it straight after.
    /// </summary>
    [System.Obsolete("Use the other overloaded Initialize method with parameters")]
    public static void Initialize() {
        if (!PhotonNetwork.isMasterClient) {
            Debug.LogError("Major error, non-master client tried to initialize a game!");
            return;
        }

        PhotonNetwork.InstantiateSceneObject("Game/Game", Vector3.zero, Quaternion.identity, 0, null);
        Chat.Initialize();
        instance.CreateLocalPlayer(0);
    }

    /// <summary>
    /// Master only: packs the settings into Photon instantiation data so that every client's
    /// OnPhotonInstantiate unpacks identical values. The master then creates its own player in slot
    /// 0.
    /// </summary>
    public static void Initialize(ExpansionID coreGame, EnemyType enemyType, List<ExpansionID> expansions, GameDifficulty difficulty) {
        if (!PhotonNetwork.isMasterClient) {
            Debug.LogError("Major error, non-master client tried to initialize a game!");
            return;
        }

        object[] initData = GetInitializationData(coreGame, enemyType, expansions, difficulty);
        PhotonNetwork.InstantiateSceneObject("Game/Game", Vector3.zero, Quaternion.identity, 0, initData);
        Chat.Initialize();
        instance.CreateLocalPlayer(0);
    }

    /// <summary>
    /// Produces four entries: core ID as int, a comma-separated string of expansion IDs, enemy type
    /// as int and difficulty as int. For expansions [5, 7] the string is "5,7"; an empty list gives
    /// an empty string, which OnPhotonInstantiate treats as no extra expansions.
    /// </summary>
    protected static object[] GetInitializationData(ExpansionID coreGame, EnemyType enemyType, List<ExpansionID> expansions, GameDifficulty difficulty) {
        object[] initData = new object[4];
        initData[0] = (int)coreGame;

        string expString = string.Empty;
        foreach (ExpansionID id in expansions) {
            if (expString.Length == 0) {
                expString += (int)id;
            } else {
                expString += "," + (int)id;
            }
        }
        initData[1] = expString;

        initData[2] = (int)enemyType;
        initData[3] = (int)difficulty;

        return initData;
    }

    /// <summary>
    /// Runs on every client when the Game scene object arrives. It sets room and instance, rebuilds
    /// the expansion list, then resets the static state left over from any earlier match. The order
    /// of initData entries must match GetInitializationData.
    /// </summary>
    private void OnPhotonInstantiate(PhotonMessageInfo info) {
        room = PhotonNetwork.room;

        instance = this;

        if (photonView.instantiationData != null) {
            object[] initData = photonView.instantiationData;
            var coreGame = (ExpansionID)initData[0];
            var optionsString = (string)initData[1];

            // The core expansion goes first and repeated IDs are dropped: core 3 with string
            // "5,3,5,7" gives [3, 5, 7].
            var expansions = new List<Expansion>();
            expansions.Add(ExpansionManager.GetByID(coreGame));
            if (!string.IsNullOrEmpty(optionsString)) {
                foreach (string eString in optionsString.Split(new char[] { ',' })) {
                    ExpansionID expID = (ExpansionID)int.Parse(eString);
                    Expansion expansion = ExpansionManager.GetByID(expID);
                    if (!expansions.Contains(expansion)) {
                        expansions.Add(expansion);
                    }
                }
            }
            // Goes through the setter, which on the master also writes the list to the room's
            // custom properties.
            Expansions = expansions;

            enemyType = (EnemyType)initData[2];
            // Uses the property rather than the field so the master also stores the difficulty as
            // a room property.
            Difficulty = (GameDifficulty)initData[3];


        } else {
            Debug.LogError("InstantiationData was null, probably used deprecated Game.Initialize() method");
        }

        currentPhase = GamePhase.PRE_GAME; combatPhase = CombatPhase.REVEAL;
        // A provisional base HP; SetupGame later sets it to (int)difficulty per division, for
        // example 10 per division times 2 divisions gives 20.
        wave = 1; round = 1; baseHP = (int)difficulty;

        // Clears deck references and the reveal queue kept from a previous match; revealedEnemies
        // is an instance list and starts empty on a new Game anyway.
        hiveDecks = null;
        troopDecks = null; itemDecks = null;
        revealedEnemy = null;
        revealedEnemies.Clear();
    }

    /// <summary>
    /// Master only: closes and hides the room so nobody joins mid-setup, clears any ready flags set
    /// in the lobby, then starts InitDivisions, which gives divisions to players who lack one
    /// before broadcasting the game start.
    /// </summary>
    public static void StartGame() {
        if (!PhotonNetwork.isMasterClient) {
            Debug.LogError("ERROR! StartGame called on non-master!");
            return;
        }

        // Close the room for more players
        PhotonNetwork.room.open = false;
        PhotonNetwork.room.visible = false;

        // Unready all players in case they readied up while in the lobby
        foreach (Player p in instance.players) {
            if (p) {
                p.SetReady(false);
            }
        }

        instance.StartCoroutine(instance.InitDivisions());
    }

    /// <summary>
    /// Goes through players one at a time. Each player without a division is told to pick a random
    /// one on their own client, and the coroutine polls every frame until that player's ready flag
    /// turns true, which RPC_RandomizeDivision sets after its pick. Only then is RPC_StartGame sent
    /// to all.
    /// </summary>
    private IEnumerator InitDivisions() {
        ClearReadies();

        foreach (Player p in players) {
            if (p && !DivisionForPlayer(p)) {
                StatusPanel.ShowMessage("Randomizing Division for " + p.name, StatusMessageType.NORMAL, 0.0f);
                photonView.RPC("RPC_RandomizeDivision", p.photonPlayer);
                while (!p.ready) {
                    yield return null;
                }

                Debug.Log("Division Randomized for " + p.name + " : " + DivisionForPlayer(p));
            }
        }

        instance.photonView.RPC("RPC_StartGame", PhotonTargets.All);
    }

    /// <summary>
    /// Runs on the client of the player who lacks a division. Its pool is the available,
    /// non-duplicate divisions of the expansions this game allows, and it picks one uniformly,
    /// since Random.Range with int arguments excludes the upper bound. Setting ready afterwards
    /// releases the wait loop in InitDivisions on the master.
    /// </summary>
    [PunRPC]
    private void RPC_RandomizeDivision() {
        Player player = Player.localPlayer;
        List<Division> divisions = new List<Division>();
        foreach (Expansion e in ExpansionManager.AvailableExpansions()) {
            if (!IsExpansionAllowed(e)) {
                continue;
            }

            foreach (Division d in e.divisions) {
                if (d.IsAvailable && !d.IsDuplicateDivision) {
                    divisions.Add(d);
                }
            }
        }

        Division divisionToSelect = divisions[UnityEngine.Random.Range(0, divisions.Count)];
        Debug.Log("Randomized division: " + divisionToSelect.id);
        SelectDivision(divisionToSelect.id, player.photonPlayer);
        Player.localPlayer.SetReady(true);
    }

    /// <summary>
    /// Runs on every client. Only the master drives setup through WaitToStart. Every client
    /// subscribes to the notifications that Notify handles, loads the game level and records the
    /// match start; started lets quit or connection failure report a match stop.
    /// </summary>
    [PunRPC]
    protected void RPC_StartGame() {
        if (PhotonNetwork.isMasterClient) {
            StartCoroutine(WaitToStart());
        }

        NotificationCenter.AddListener(instance, Notification.HIVE_REVEALED);
        NotificationCenter.AddListener(instance, Notification.DIVISION_REMOVED);
        NotificationCenter.AddListener(instance, Notification.ABILITY_TRIGGERED);
        NotificationCenter.AddListener(instance, Notification.ABILITY_PLAYED);
        NotificationCenter.AddListener(instance, Notification.ABILITY_CANCELED);
        NotificationCenter.AddListener(instance, Notification.CARD_PLAYED);

        StartCoroutine(LoadGameLevel());

        CoreApplication.Instance.AnalyticsManager.MatchStart(room.name, this);
        this.started = true;
    }

    /// <summary>
    /// Loads the "Game" level, then sets the local Player.Ready, which the first ready wait in
    /// WaitToStart on the master polls for.
    /// </summary>
    protected virtual IEnumerator LoadGameLevel() {
        StatusPanel.ShowMessage("Loading game level...", StatusMessageType.NORMAL, 0.0f);
        yield return StartCoroutine(AppController.StartGame("Game"));

        Debug.Log("Level Loaded, readying up");

        if (divisions.Count > 1) {
            StatusPanel.ShowMessage("Level loaded, waiting for other players...", StatusMessageType.NORMAL, 0.0f);
        }

        Player.Ready = true;
    }

    /// <summary>
    /// Master only, with two ready barriers. The first waits until every client has loaded the
    /// level (polled every 0.3 s), then setup runs. The second waits for the Player.Ready = true
    /// each client sets in RPC_SetupGame before the first NextPhase leaves PRE_GAME. A loaded game
    /// skips the second barrier and NextPhase, because RPC_SetupGame sets the saved phase itself.
    /// </summary>
    private IEnumerator WaitToStart() {
        ClearReadies();

        while (!PlayersReady) {
            yield return new WaitForSeconds(0.3f);
        }

        StatusPanel.ShowMessage("All players Ready! Setting up game...", StatusMessageType.NORMAL, 0.0f);

        Debug.Log("All Players Ready, setting up game!");

        ClearReadies();

        yield return new WaitForSeconds(0.1f);

        yield return StartCoroutine(SetupGame());

        if (gameStartMode != GameStartMode.LOAD) {
            while (!PlayersReady) {
                yield return new WaitForSeconds(0.2f);
            }


            Debug.Log("Game starting...");
            StatusPanel.ShowMessage("Game starting....", StatusMessageType.NORMAL, 0.0f);
            NextPhase();
        }
    }

    /// <summary>
    /// Master setup, in a fixed order: other clients build their GameController, the board is
    /// instantiated, divisions are set up, a loaded state's counters are applied, and then the
    /// item, hive and weather decks are built before RPC_SetupGame goes to all.
    /// </summary>
    private IEnumerator SetupGame() {
        Debug.Log("Setting up game...");
        photonView.RPC("RPC_InitializeGameController", PhotonTargets.Others);
        yield return StartCoroutine(InstantiateBoard());
        GameController.Initialize();
        // Base HP is rebuilt as (int)difficulty per division, so with 3 divisions it is three
        // times that value. In LOAD mode LoadState runs after this loop, so the saved baseHP
        // replaces the computed one.
        baseHP = 0;
        StatusPanel.ShowMessage("Initializing Divisions", StatusMessageType.NORMAL, 0.0f);
        foreach (Division d in divisions) {
            d.SetupGame(expansions[0].militia, gameStartMode != GameStartMode.LOAD);
            baseHP += (int)difficulty;
        }

        if (gameStartMode == GameStartMode.LOAD) {
            LoadState(stateToLoad);
        }

        StatusPanel.ShowMessage("Initializing Item Decks", StatusMessageType.NORMAL, 0.0f);
        yield return StartCoroutine(SetupItemDecks());

        StatusPanel.ShowMessage("Initializing Hive Decks", StatusMessageType.NORMAL, 0.0f);
        yield return StartCoroutine(SetupHiveDecks());

        StatusPanel.ShowMessage("Initializing Weather Deck", StatusMessageType.NORMAL, 0.0f);
        yield return StartCoroutine(SetupWeatherDeck());

        photonView.RPC("RPC_SetupGame", PhotonTargets.All);
    }

    /// <summary>
    /// Builds the network board objects at the positions of the scene placeholders, then destroys
    /// the placeholders. In LOAD mode the troop and heroic decks come from the snapshot. Otherwise
    /// dashboard decks from index 3 take the core expansion's troop cards in order (with 6 decks,
    /// decks 3, 4 and 5 get troopCards 0, 1 and 2) and decks 0 to 2 are left as they are.
    /// </summary>
    private IEnumerator InstantiateBoard() {
        GameObject go = PhotonNetwork.InstantiateSceneObject("Board/WaveDashboard", GameController.instance.waveDashboardHolder.transform.position, Quaternion.identity, 0, null);
        var dashboard = go.GetComponent<CardDashboard>();
        if (gameStartMode == GameStartMode.LOAD) {
            GameState state = stateToLoad;
            for (int i = 0; i < state.troopDecks.Count; i++) {
                dashboard.decks[i].LoadStateDeck(state.troopDecks[i]);
            }
            heroicTroopsDeck.LoadState(state.heroicDeck);
        } else {
            //setup the troops decks:
            for (int i = 3; i < dashboard.decks.Count; i++) {
                dashboard.decks[i].card_id = expansions[0].troopCards[i - 3];
            }
        }

        yield return instance.StartCoroutine(dashboard.Initialize());

        // Hero troops are created only in NORMAL mode; TUTORIAL games get none, and LOAD has
        // already restored the heroic deck above.
        if (gameStartMode == GameStartMode.NORMAL) {
            //Setup hero troops:
            foreach (Expansion e in Expansions) {
                foreach (CardID troop in e.troopCards) {
                    if (troop.IsHeroTroop()) {
                        GameObject newHero = PhotonNetwork.InstantiateSceneObject(Card.PathForID(troop), Vector3.zero, Quaternion.identity, 0, null);
                        dashboard.heroicContainer.AddCard(newHero.GetComponent<Card>());
                    }
                }
            }
        }

        GameObject.Destroy(GameController.instance.waveDashboardHolder.gameObject);

        PhotonNetwork.InstantiateSceneObject("Board/ItemDashboard", GameController.instance.itemDashboardHolder.transform.position, Quaternion.identity, 0, null);
        GameObject.Destroy(GameController.instance.itemDashboardHolder.gameObject);

        go = PhotonNetwork.InstantiateSceneObject("Board/HiveDecks", Vector3.zero, Quaternion.identity, 0, null);
        go.transform.parent = instance.transform;

        // Limbo is placed far above the board at y = 1000.
        go = PhotonNetwork.InstantiateSceneObject("Board/Limbo", new Vector3(0.0f, 1000.0f, 0.0f), Quaternion.identity, 0, null);
        go.transform.parent = instance.transform;
    }

    /// <summary>
    /// Runs on every client after the master has finished setup. In LOAD mode each division is
    /// restored by index, so the live divisions must be in the same order as in the snapshot. The
    /// saved phases are then set and the start announcements are replayed locally with Announce,
    /// since every client runs this RPC itself.
    /// </summary>
    [PunRPC]
    protected void RPC_SetupGame() {
        StatusPanel.ShowMessage("Game Ready. Waiting for all Players...", StatusMessageType.NORMAL, 0.0f);
        GameController.instance.SetupBoard(0.0f);

        if (gameStartMode == GameStartMode.LOAD) {
            GameState state = stateToLoad;

            for (int i = 0; i < divisions.Count; i++) {
                divisions[i].LoadState(state.divisions[i]);
            }

            currentPhase = state.currentPhase;
            combatPhase =  state.combatPhase;

            NotificationCenter.Announce(Notification.GAME_START);
            // ROUND_STARTED is replayed only when the game resumes at the start of a round, that
            // is in DRAW.
            if (currentPhase == GamePhase.DRAW) {
                NotificationCenter.Announce(Notification.ROUND_STARTED, round);
            }
            NotificationCenter.Announce(Notification.PHASE_STARTED, (int)currentPhase);
            Player.Ready = false;
        }

        // In normal play this ready flag releases the second barrier in WaitToStart. A loaded game
        // instead leaves everyone unready, so the next step waits for players, and keeps the
        // snapshot in currentPhaseState.
        if (gameStartMode != GameStartMode.LOAD) {
            Player.Ready = true;
        } else {
            currentPhaseState = stateToLoad;
            stateToLoad = null;
        }
    }

    /// <summary>
    /// Sent by SetupGame to the other clients only; the master initializes its own controller
    /// inside SetupGame.
    /// </summary>
    [PunRPC]
    protected void RPC_InitializeGameController() {
        StatusPanel.ShowMessage("Initializing Control Interface", StatusMessageType.NORMAL, 0.0f);
        GameController.Initialize();
    }

    /// <summary>
    /// LOAD restores the deck and announces the resulting weather to everyone. Otherwise it creates
    /// choice.quantity copies of each weather card from the core expansion and shuffles them; a
    /// core expansion with no weather cards leaves the deck empty, so currentWeather stays NONE.
    /// </summary>
    protected virtual IEnumerator SetupWeatherDeck() {
        if (gameStartMode == GameStartMode.LOAD) {
            weatherDeck.LoadState(stateToLoad.weatherDeck);
            NotificationCenter.NetAnnounce(Notification.WEATHER_CHANGED, (int)currentWeather, PhotonTargets.All);
            yield break;
        }

        if (expansions[0].weatherCards == null || expansions[0].weatherCards.Length == 0) {
            yield break;
        }

        foreach (CardQty choice in expansions[0].weatherCards) {
            string path = Card.PathForID(choice.id);
            for (int i = 0; i < choice.quantity; i++) {
                var go = PhotonNetwork.InstantiateSceneObject(path, Vector3.zero, Quaternion.identity, 0, null);
                weatherDeck.AddCard(go.GetComponent<Card>());
            }
        }
        weatherDeck.Shuffle(false);
    }

    /// <summary>
    /// Builds the item bag and the item dashboard on the master, then sends the leftover bag to the
    /// others. LOAD restores the bag and each item deck by index. Otherwise every expansion adds
    /// its items to itemsBag, and the sum of the values InitializeItems returns is the number of
    /// leading dashboard decks that the bag fill below leaves alone.
    /// </summary>
    protected virtual IEnumerator SetupItemDecks() {
        if (gameStartMode == GameStartMode.LOAD) {
            var state = stateToLoad;
            itemsBag = new List<CardID>(state.itemsBag);
            for (int i = 0; i < itemDecks.Count; i++) {
                var deck = itemDecks[i];
                deck.LoadState(state.itemDecks[i]);
            }
            yield break;
        }

        itemsBag.Clear();

        int initialItemDecks = 0;

        //Setup itemsbag
        foreach (Expansion e in expansions) {
            initialItemDecks += e.InitializeItems(itemsBag);
        }

        //Shuffle itemsBag
        for (int i = 0; i < itemsBag.Count; i++) {
            CardID id = itemsBag[i];
            int randIndex = UnityEngine.Random.Range(i, itemsBag.Count);
            itemsBag[i] = itemsBag[randIndex];
            itemsBag[randIndex] = id;
        }

        //Divisions may get random starting cards, do that before populating the itemDecks so random items don't appear in the item dashboard
        List<Card> itemCards = null;
        // Card prefabs are loaded once, from the bag as it is when the first division with a
        // starting trait is reached; later divisions filter that same list.
        List<CardID> randomStack = null;
        foreach (Division d in divisions) {
            if (d.startingTrait != ItemTrait.NONE) {
                if (itemCards == null) {
                    itemCards = new List<Card>(itemsBag.Count);
                    foreach (CardID cardID in itemsBag) {
                        itemCards.Add(Resources.Load<Card>(Card.PathForID(cardID)));
                    }
                    randomStack = new List<CardID>();
                }
                randomStack.Clear();

                // Candidates share the division's starting trait and cost at most 3; one is picked
                // at random and the division gets two copies of its ID.
                foreach (ItemCard item in itemCards) {
                    if (item.traits.Contains(d.startingTrait) && item.cost <= 3) {
                        randomStack.Add(item.id);
                    }
                }

                CardID randCardID = randomStack[UnityEngine.Random.Range(0, randomStack.Count)];
                d.startingCards = new CardID[2] { randCardID, randCardID };
                // List.Remove takes out only the first matching ID, so other copies of that item
                // stay in the bag.
                itemsBag.Remove(randCardID);
            }

            //Setup each division preset cards
            if (d.startingCards.Length > 0) {
                // RANGER starting cards are created one by one straight into the division deck,
                // one per frame, each a copy of startingCards[0].
                if (d.startingCards[0] == CardID.RANGER) {
                    for (int i = 0; i < d.startingCards.Length; i++) {
                        GameObject go = PhotonNetwork.InstantiateSceneObject(Card.PathForID(d.startingCards[0]), Vector3.zero, Quaternion.identity, 0, null);
                        d.deck.AddCard(go.GetComponent<Card>());
                        yield return null;
                    }
                } else {
                    // Other starting items use the next free dashboard deck: it is filled with 5
                    // copies, the division takes startingCards.Length of them from the top (2
                    // taken leaves 3 on the dashboard), and initialItemDecks moves past that deck
                    // so the bag fill below does not overwrite it.
                    DashboardDeck deck = itemDecks[initialItemDecks];
                    deck.card_id = d.startingCards[0];
                    deck.cardCount = 5;
                    yield return StartCoroutine(deck.Initialize());
                    itemsBag.Remove(d.startingCards[0]);
                    for (int i = 0; i < d.startingCards.Length; i++) {
                        Card c = deck.TopCard;
                        deck.RemoveCard(c);
                        d.deck.AddCard(c);
                    }
                    initialItemDecks++;
                }
                d.deck.Shuffle(false);
            }
            yield return new WaitForSeconds(0.1f);
        }

        // When the debugger exists, each debug item gets its own 5-card dashboard deck until the
        // decks run out, and each debug trashed card is put into every division's trash.
        if (XenoDebugger.instance) {
            foreach (CardID id in XenoDebugger.instance.debugItemCards) {
                CardID test = id;
                itemsBag.Remove(test);
                DashboardDeck testDeck = itemDecks[initialItemDecks];
                testDeck.card_id = test;
                testDeck.cardCount = 5;
                yield return StartCoroutine(testDeck.Initialize());
                initialItemDecks++;
                if (initialItemDecks >= itemDecks.Count) {
                    break;
                }
            }

            foreach (CardID id in XenoDebugger.instance.debugTrashedCards) {
                foreach (Division d in divisions) {
                    GameObject go = PhotonNetwork.InstantiateSceneObject(Card.PathForID(id), Vector3.zero, Quaternion.identity, 0, null);
                    Card c = go.GetComponent<Card>();
                    d.deck.Trash(c);
                }
            }
        }

        //Setup item Dashboard
        for (int i = initialItemDecks; i < itemDecks.Count; i++) {
            var deck = itemDecks[i];
            deck.card_id = itemsBag[0];
            deck.cardCount = 5;
            yield return StartCoroutine(deck.Initialize());
            itemsBag.Remove(itemsBag[0]);
        }

        //Setup upgraded ItemDeck ID, if any
        for (int i = 0; i < itemDecks.Count; i++) {
            DashboardDeck deck = itemDecks[i];

            foreach (Expansion e in expansions) {
                e.AddUpgradedItemToDeck(deck);
            }
        }

        // Other clients hold their own itemsBag and get the master's leftover bag here.
        SyncItemsBag();
    }

    /// <summary>
    /// Called at the start of the WRAP_UP phase. Every dashboard deck that has been bought empty is
    /// refilled with 5 copies of the next bag item, the upgrade hook runs for it again, and the
    /// shortened bag is synced. Decks that still hold cards keep their item.
    /// </summary>
    private IEnumerator RefillItemDecks() {
        foreach (DashboardDeck deck in itemDecks) {
            if (deck.Count != 0) {
                continue;
            }
            deck.card_id = itemsBag[0];
            deck.cardCount = 5;
            itemsBag.Remove(itemsBag[0]);

            yield return StartCoroutine(deck.Initialize());

            //Setup upgraded ItemDeck ID, if any
            foreach (Expansion e in expansions) {
                e.AddUpgradedItemToDeck(deck);
            }
        }

        SyncItemsBag();
    }

    /// <summary>
    /// The bag is sent as an int array of CardID values to the other clients; the master keeps its
    /// own list.
    /// </summary>
    private void SyncItemsBag() {
        var cardCodes = new List<int>();
        foreach (CardID cardID in itemsBag) {
            cardCodes.Add((int)cardID);
        }

        photonView.RPC("RPC_SyncItemsBag", PhotonTargets.Others, cardCodes.ToArray());
    }

    /// <summary>
    /// Replaces the local bag with the master's, in the same order.
    /// </summary>
    [PunRPC]
    private void RPC_SyncItemsBag(int[] itemIDs) {
        itemsBag = new List<CardID>();
        foreach (int code in itemIDs) {
            itemsBag.Add((CardID)code);
        }
    }

    /// <summary>
    /// LOAD restores the hive and boss decks of all three waves. Otherwise each wave's deck gets 4
    /// copies of every hive card and one of every boss card from the base set and the chosen
    /// expansions, then both decks are shuffled. The loop variable wave hides the static Game.wave
    /// here: index 0 is wave 1.
    /// </summary>
    private IEnumerator SetupHiveDecks() {
        if (gameStartMode == GameStartMode.LOAD) {
            GameState state = stateToLoad;
            for (int wave = 0; wave < 3; wave++) {
                hiveDecks[wave].LoadState(state.hiveDecks[wave]);
                bossDecks[wave].LoadState(state.bossDecks[wave]);
                yield return new WaitForSeconds(0.1f);
            }
            yield break;
        }

        List<CardID> hiveCards = new List<CardID>();
        List<CardID> bossCards = new List<CardID>();

        List<Expansion> expansionsToUse = new List<Expansion>();

        //Start with only Ayvon if normal, and only the Heros if Hive:
        expansionsToUse.Add(ExpansionManager.GetByID(enemyType == EnemyType.HIVE ? ExpansionID.HIVE_COMMON : ExpansionID.AYVON));

        //Add all the rest of the expansions chosen
        for (int i = 1; i < expansions.Count; i++) {
            expansionsToUse.Add(expansions[i]);
        }

        for (int wave = 0; wave < 3; wave++) {
            foreach (Expansion expansion in expansionsToUse) {
                if (wave == 0) {
                    hiveCards.AddRange(expansion.hiveWave1);
                    bossCards.AddRange(expansion.bossesWave1);
                } else if (wave == 1) {
                    hiveCards.AddRange(expansion.hiveWave2);
                    bossCards.AddRange(expansion.bossesWave2);
                } else if (wave == 2) {
                    hiveCards.AddRange(expansion.hiveWave3);
                    bossCards.AddRange(expansion.bossesWave3);
                }
            }

            // Every hive card ID is added four times, so 5 wave-1 IDs give a 20-card wave-1 deck.
            foreach (CardID card in hiveCards) {
                for (int j = 0; j < 4; j++) {
                    hiveDecks[wave].AddCardID(card);
                }
            }

            yield return null;
            
            for (int i = 0; i < bossCards.Count; i++) {
                bossDecks[wave].AddCardID(bossCards[i]);
            }

            yield return null;

            hiveDecks[wave].Shuffle(false);
            bossDecks[wave].Shuffle(false);
            hiveCards.Clear();
            bossCards.Clear();
        }

        // Debug enemy cards are added to the deck for the debugger's wave after the shuffle, so
        // the shuffle does not move them. Reverse changes the debugger's own list, not a copy.
        if (XenoDebugger.instance) {
            int wave = XenoDebugger.instance.debugWave - 1;
            XenoDebugger.instance.debugEnemyCards.Reverse();
            foreach (CardID card in XenoDebugger.instance.debugEnemyCards) {
                hiveDecks[wave].AddCardID(card);
            }
        }
    }

    #endregion

    #region PHASING

    /// <summary>
    /// Clears the local ready flag and every seated player's, so the next advance waits for each
    /// player to ready up again.
    /// </summary>
    private void ClearReadies() {
        Player.Ready = false;
        foreach (Player p in players) {
            if (p) {
                p.SetReady(false);
            }
        }
    }

    /// <summary>
    /// Ends the current phase and starts the next one, and runs that phase's start-of-phase work.
    /// After WRAP_UP it either ends the game after round 9 or starts the next round at DRAW. Every
    /// other phase moves to the next value of the GamePhase enum. Announcements use NetAnnounce, so
    /// every client hears the phase changes.
    /// </summary>
    private void NextPhase() {
        ClearReadies();

        if (GamePhase.PRE_GAME == currentPhase && PhotonNetwork.isMasterClient) {
            //First phase, fire our game start notification
            NotificationCenter.NetAnnounce(Notification.GAME_START);
        }

        NotificationCenter.NetAnnounce(Notification.PHASE_ENDED, (int)currentPhase, PhotonTargets.All);

        if (currentPhase == GamePhase.WRAP_UP) {
            NotificationCenter.NetAnnounce(Notification.ROUND_ENDED, round, PhotonTargets.All);
            // Nine rounds make up the whole game, three per wave, and finishing round 9 wins it.
            if (Game.Round >= 9) {
                currentPhase = GamePhase.GAME_OVER;

                NotificationCenter.NetAnnounce(Notification.VICTORY);

                return;
            } else {
                // Round++ goes through an RPC to all, and the next line reads Game.Round at once,
                // so it depends on the local copy having been updated by that RPC. Reaching round
                // 4 or 7 gives 4 % 3 == 1, which moves the wave forward (round 4 is wave 2).
                Game.Round++;
                if (Game.Round > 1 && (Game.Round % 3) == 1) {
                    Game.Wave++;
                }
                currentPhase = GamePhase.DRAW;
            }
        } else {
            currentPhase = (GamePhase)((int)currentPhase + 1);

            // Entering WRAP_UP lets each division trade in its Xenosathem and refills the empty
            // item decks.
            if (currentPhase == GamePhase.WRAP_UP) {
                foreach (Division d in divisions) {
                    d.TradeXenosathem();
                }
                StartCoroutine(WrapUp());
            }
        }


        // At each DRAW the division that goes first in combat moves forward by one and wraps
        // around: with 3 divisions, 2 goes to 0. The new order is sent to all clients.
        if (currentPhase == GamePhase.DRAW) {
            if (this.firstDivision == -1) {
                //Select first division of combat randomly at Game Start
                this.firstDivision = UnityEngine.Random.Range(0, divisions.Count);
            } else {
                //Select the next first division at start of each round
                this.firstDivision++;
                this.firstDivision = (this.firstDivision >= divisions.Count) ? 0 : this.firstDivision;
            }

            //Send info about next first division to all clients
            photonView.RPC("RPC_OrderDivisionsForCombat", PhotonTargets.All, this.firstDivision);

            /* MAIN_LOGIC */
            foreach (Division d in divisions) {
                d.DrawTo6();
            }
            foreach (Card card in Card.cards) {
                card.combatsThisRound = 0;
                card.RefreshAbilities();
                card.slowStriker = false;
            }

            NotificationCenter.NetAnnounce(Notification.ROUND_STARTED, round, PhotonTargets.All);

            // Round 1 keeps the weather card that is on top after setup; each later round burns it
            // so the next card becomes the current weather.
            if (weatherDeck.Count > 0) {
                if (round > 1) {
                    weatherDeck.TopCard.Burn();
                }

                NotificationCenter.NetAnnounce(Notification.WEATHER_CHANGED, (int)currentWeather, PhotonTargets.All);
                Debug.LogFormat("Current weather is {0}", currentWeather);
            }
        } else if (currentPhase == GamePhase.ACQUIRE) {
            DashboardDeck deck = troopDecks[wave - 1];
            foreach (Division d in divisions) {
                Card troopCard = deck.TopCard;
                if (troopCard) {
                    deck.RemoveCard(troopCard);
                    d.hand.AddCard(troopCard);
                }
            }
        } else if (currentPhase == GamePhase.DEPLOY) {
            foreach (Division d in divisions) {
                d.Xenosathem = 0;
            }
        } else if (currentPhase == GamePhase.COMBAT) {
            StartCoroutine(StartCombat());
        }

        NotificationCenter.NetAnnounce(Notification.PHASE_STARTED, (int)currentPhase, PhotonTargets.All);
        // Passing true logs any dead card still left in a lane after the phase change.
        CheckDeadCards(true);
    }

    /// <summary>
    /// Rotates the division list so that the first division is at the front: [A, B, C] with
    /// firstDivision 1 gives [B, C, A]. firstDivision must be a valid index into divisions. Combat
    /// then starts again with the first division in that order.
    /// </summary>
    [PunRPC]
    protected void RPC_OrderDivisionsForCombat(int firstDivision) {
        this.firstDivision = firstDivision;
        currentDivision = 0;

        //Dequeue until division order reaches the first division
        Queue<Division> queue = new Queue<Division>(divisions);

        while (queue.Peek() != divisions[firstDivision]) {
            queue.Enqueue(queue.Dequeue());
        }

        orderedDivisions = new List<Division>(queue);
    }

    /// <summary>
    /// Deals the face-down enemies for this round's combat. The per-division count depends on round
    /// % 3 and difficulty; bosses appear only on the third round of a wave and take the place of
    /// hive cards. Hard, round 3, 3 divisions: 5 × 3 = 15 slots, 2 bosses, so 13 hive cards plus 2
    /// bosses placed at random, and each division gets 5.
    /// </summary>
    private IEnumerator StartCombat() {
        combatPhase = CombatPhase.COMBAT_START;
        int numEnemies;

        //Each wave has a different number of enemies, and the first wave has a different number depending on the difficulty level
        int modRound = Game.round % 3;
        if (modRound == 1) {
            //First wave each round always has 3 enemies:
            numEnemies = 3;
        } else if (modRound == 2) {
            //Second wave hast 3 if difficulty is Easy, 4 if Normal/hard:
            numEnemies = Difficulty == GameDifficulty.EASY ? 3 : 4;
        } else {
            //Third wave has 4 if Easy/Normal, 5 if Hard:
            numEnemies = Difficulty == GameDifficulty.HARD ? 5 : 4;
        }

        int numHiveTotal = numEnemies * orderedDivisions.Count;

        //Bosses only come in the last round of a wave: 1 boss if there are 1 or 2 divisions, otherwise 2:
        int numBosses = 0;
        if (modRound == 0) {
            numBosses = orderedDivisions.Count <= 2 ? 1 : 2;
        }

        if (gameStartMode == GameStartMode.TUTORIAL) {
            Debug.Log("Tutorial mode, spawning 4 enemies.");
            numEnemies = 4;
            numBosses = 0;
            numHiveTotal = numEnemies * orderedDivisions.Count;
        }

        // Bosses are taken out of the hive total so the dealt total still equals numEnemies per
        // division.
        numHiveTotal -= numBosses;
        List<Card> cardList = new List<Card>(numHiveTotal + numBosses);

        for (int i = 0; i < numHiveTotal; i++) {
            cardList.Add(hiveDecks[wave - 1].GetTopCard());
        }

        //Only spawn bosses if not training:
        if (gameStartMode != GameStartMode.TUTORIAL) {
            for (int i = 0; i < numBosses; i++) {
                cardList.Insert(UnityEngine.Random.Range(0, cardList.Count), bossDecks[wave - 1].GetTopCard());
            }
        }

        // Each dealt card waits 0.1 s longer than the one before, so the cards animate into the
        // lanes one after another.
        float delay = 0.0f;

        //Deal cards:
        for (int i = 0; i < orderedDivisions.Count; i++) {
            //Display next X cards to the current division:
            for (int j = 0; j < numEnemies; j++) {
                Card c = cardList[0];
                cardList.RemoveAt(0);
                c.revealed = false;
                c.view.AddDelay(delay);
                c.Play(orderedDivisions[i].lane.hiveLane);
                delay += 0.1f;
            }

            #region ReassignLaneOwners
            orderedDivisions[i].lane.ReassignOwner();
            #endregion
        }

        yield break;
    }

    /// <summary>
    /// Steps the current division's combat through the CombatPhase sub-phases in enum order and
    /// wraps from WRAP_UP back to REVEAL. It does nothing outside COMBAT or while a combat action
    /// is still running. Several branches call it again straight away to skip a sub-phase, and the
    /// last division's WRAP_UP hands control back to NextPhase.
    /// </summary>
    private void NextCombatPhase() {
        ClearReadies();

        if (currentPhase != GamePhase.COMBAT) {
            return;
        }

        if (pauseCheck) {
            return;
        }
        #region ReassignLaneOwners
        foreach (Division d in divisions) {
            d.lane.ReassignOwner();
        }
        #endregion

        // Once the front enemy is dead it no longer counts as revealed, so the FIGHT check below
        // skips this division's fight.
        if (CurrentDivision.lane.hiveLane[0] && CurrentDivision.lane.hiveLane[0].IsDead) {
            revealedEnemy = null;
        }

        //Process any Reveal FX that were triggered during previous combat turns:
        if (CombatPhase.REVEAL == combatPhase) {
            while (revealedEnemies.Count > 0) {
                revealedEnemies[0].ResolveRevealFXs();
                revealedEnemies.RemoveAt(0);
            }
        }

        NotificationCenter.NetAnnounce(Notification.COMBAT_PHASE_ENDED, (int)combatPhase, PhotonTargets.All);

        // A pending optional or targeted ability blocks the step: the end of the sub-phase is
        // still announced, but the phase does not change until the ability is played or canceled
        // and CheckGameState runs again.
        if (pendingAbilities.Count > 0) {
            return;
        }

        // An out-of-turn reveal saved the interrupted sub-phase in lastCombatPhase and switched to
        // REVEAL; this returns to that sub-phase instead of moving on. A restored FIGHT returns
        // here without starting a new fight.
        if (lastCombatPhase != CombatPhase.NONE) {
            combatPhase = lastCombatPhase;
            lastCombatPhase = CombatPhase.NONE;
            Debug.Log("FIght weird loop");
            NotificationCenter.NetAnnounce(Notification.COMBAT_PHASE_STARTED, (int)combatPhase, PhotonTargets.All);
            if(combatPhase == CombatPhase.FIGHT) {
                return;
            }
        } else {
            combatPhase = (CombatPhase)((int)combatPhase + 1);
        }

        if ((int)combatPhase > (int)CombatPhase.WRAP_UP) {
            combatPhase = CombatPhase.REVEAL;
        }

        if (combatPhase == CombatPhase.WRAP_UP) {
            //Adjust any leftover Damage Prevention after Fight round to 0 (it can change during Fight round for the calculations)
            Card.ZeroDmgPrevention();
        }

        // The fight is skipped when there is no front enemy, when it is not the enemy revealed
        // this turn, when it is dead, or when the base slot is empty but a troop stands elsewhere
        // in the lane. With an empty base slot and no troop at all, the enemy overruns the base.
        if (combatPhase == CombatPhase.FIGHT) {
            if (!CurrentDivision.lane.hiveLane[0] ||
                 CurrentDivision.lane.hiveLane[0] != revealedEnemy ||
                 (!CurrentDivision.lane.nortecSlots[0][0] && CurrentDivision.lane.NextTroop() != null) ||
                    CurrentDivision.lane.hiveLane[0].IsDead) { //If the revealed card isn't in the lane or the base is empty, skip this division

                NextCombatPhase();
                return;
            } else if (!CurrentDivision.lane.nortecSlots[0][0]) {
                StartCoroutine(Overrun());
                return;
            } else {
                StartCoroutine(Fight());
            }

        }

        //If there is not a card on each combat round, remove it from the lane:
        CheckDeadCards(false);

        // If the lane is now clear, combat moves to the next division, and after the last one the
        // game phase moves on. If enemies remain, the same division goes back to REVEAL for its
        // next enemy.
        if (combatPhase == CombatPhase.WRAP_UP) {
            //Advance to the next division in line
            if (CurrentDivision.lane.hiveLane.Count == 0) {
                currentDivision++;
                if (currentDivision >= orderedDivisions.Count) {
                    currentDivision = 0;
                    NextPhase();
                    return;
                } else {
                    NextCombatPhase();
                }
            } else {
                NextCombatPhase();
            }
            return;
        } else if (CombatPhase.REVEAL == combatPhase) {
            base.StartCoroutine(Reveal());
        } else if (combatPhase == CombatPhase.REACTION) {

        } else if (combatPhase == CombatPhase.ADVANCEMENT) {
            StartCoroutine(Advancement());
        }

        NotificationCenter.NetAnnounce(Notification.COMBAT_PHASE_STARTED, (int)combatPhase, PhotonTargets.All);
    }

    /// <summary>
    /// Reveals the front enemy of the current division's lane. If it is already face up, or has no
    /// reveal effects, or they were canceled, combat moves straight on. Otherwise it stays in
    /// REVEAL until the players ready up, and the next NextCombatPhase resolves the queued effects.
    /// An empty lane leaves the sub-phase as it is.
    /// </summary>
    private IEnumerator Reveal() {
        revealedEnemy = CurrentDivision.lane.hiveLane[0];

        if (!revealedEnemy) {
            yield break;
        }

        if (!revealedEnemy.revealed) {
            revealedEnemies.Add(revealedEnemy);

            pauseCheck = true;
            yield return StartCoroutine(CurrentDivision.lane.Reveal(0));
            StartCoroutine(CombatView());
            pauseCheck = false;

            if (!revealedEnemy.HasRevealFX || revealedEnemy.revealCanceled) {
                NextCombatPhase();
            }

            ClearReadies();
        } else {
            StartCoroutine(CombatView());
            NextCombatPhase();
        }
    }

    /// <summary>
    /// Returns the front enemy and the troop it fights, and is empty outside COMBAT. The same
    /// static list is cleared on every read, so callers should not keep it. Enemies that fight
    /// backwards or fight the lowest HP troop change which troop NextTroop returns.
    /// </summary>
    public static List<Card> CardsInCombat {
        get {
            cardsInCombat.Clear();

            if (currentPhase != GamePhase.COMBAT) {
                return cardsInCombat;
            }

            Card enemy = instance.CurrentDivision.lane.hiveLane[0];
            Card troop = instance.CurrentDivision.lane.NextTroop();
            if (enemy) {
                cardsInCombat.Add(enemy);
                if (enemy.fightsBackwards || enemy.fightsLowestHP) {
                    troop = instance.CurrentDivision.lane.NextTroop(null, enemy.fightsBackwards, enemy.fightsLowestHP);
                }
            }
            if (troop) {
                cardsInCombat.Add(troop);
            }

            return cardsInCombat;
        }
    }

    /// <summary>
    /// Wraps DoFight: pauseCheck stops NextCombatPhase, and the stored coroutine reference stops
    /// CheckGameState from advancing while the fight resolves. If an ability triggered, an extra
    /// second lets it show before CheckGameState moves combat on.
    /// </summary>
    private IEnumerator Fight() {
        pauseCheck = true;
        abilityTriggered = false;

        NotificationCenter.NetAnnounce(Notification.FIGHT_ROUND_STARTED);

        DoFightCoroutine = DoFight();
        yield return StartCoroutine(DoFightCoroutine);
        DoFightCoroutine = null;

        if (abilityTriggered) {
            yield return new WaitForSeconds(1.0f);
        }

        NotificationCenter.NetAnnounce(Notification.COMBAT_FIGHT_ENDED);

        pauseCheck = false;

        CheckGameState();
    }

    /// <summary>
    /// Set by Notify on ABILITY_TRIGGERED and reset at the start of each Fight; it adds pauses so
    /// ability effects can show.
    /// </summary>
    private bool abilityTriggered = false;

    // A reference to the ienumerator for the coroutine, so we can check when its not null
    private IEnumerator DoFightCoroutine = null;

    /// <summary>
    /// One fight round on the master. A 0.25 s window lets players react, and the round stops if
    /// the front enemy changed or either card died in that time. With unequal initiative the faster
    /// side strikes alone, players ready up, and then the slower side strikes back if both are
    /// alive. Enemy initiative 3 against troop 1 means hive strikes first, troop second. Equal
    /// initiative means one simultaneous exchange.
    /// </summary>
    private IEnumerator DoFight() {
        Card enemy = CurrentDivision.lane.hiveLane[0];
        Card troop = instance.CurrentDivision.lane.NextTroop(null, enemy.fightsBackwards, enemy.fightsLowestHP);
        bool nortecAttacks = true;
        bool hiveAttacks = true;

        // Wait to see if a card was played
        yield return new WaitForSeconds(0.25f);

        if (CurrentDivision.lane.hiveLane[0] != enemy) {
            Debug.Log("First enemy in lane changed");
            yield break;
        }

        if (abilityTriggered) {
            yield return new WaitForSeconds(0.75f);
        }

        if (!enemy.IsAlive || !troop.IsAlive) {
            yield break;
        }

        if (enemy.Initiative != troop.Initiative) {
            // In this case, one of the two attacks can be wasted
            if (enemy.Initiative > troop.Initiative) {
                nortecAttacks = false;
            } else {
                hiveAttacks = false;
            }

            // Each exchange goes to the other clients as RPC_Fight and runs locally through
            // ClientFight, so every client animates it while only the master resolves damage.
            photonView.RPC("RPC_Fight", PhotonTargets.Others, hiveAttacks, nortecAttacks);
            yield return StartCoroutine(ClientFight(hiveAttacks, nortecAttacks));

            // Do the fight once more
            nortecAttacks = !nortecAttacks;
            hiveAttacks = !hiveAttacks;

            yield return StartCoroutine(WaitToContinueCombat());

            if (enemy.IsAlive && troop.IsAlive) {
                photonView.RPC("RPC_Fight", PhotonTargets.Others, hiveAttacks, nortecAttacks);
                yield return StartCoroutine(ClientFight(hiveAttacks, nortecAttacks));
            }
        } else {
            photonView.RPC("RPC_Fight", PhotonTargets.Others, hiveAttacks, nortecAttacks);
            yield return StartCoroutine(ClientFight(hiveAttacks, nortecAttacks));
        }

        yield return StartCoroutine(WaitToContinueCombat());

        // Just return if we have to finish resolving a card, as this will be
        // called again and again until the situation is resolvable and Combat phase progresses
        if (CombatPhase.REVEAL == combatPhase) {
            yield break;
        }

        NotificationCenter.NetAnnounce(Notification.FIGHT_ROUND_ENDED);

        // If there are no cards are dead, move on to the next round of Fight if
        // the troop isn't fastStriker OR the troop is dead OR the troop stayed the same
        CheckDeadCards(false);
        
        Card newTroop = instance.CurrentDivision.lane.NextTroop(null, enemy.fightsBackwards, enemy.fightsLowestHP);

        // If the same troop and enemy still face each other, combatPhase is stepped back by one,
        // so the next advance (+1 in NextCombatPhase) lands on FIGHT again and fight rounds repeat
        // until one of them leaves.
        if (newTroop == troop && enemy == CurrentDivision.lane.hiveLane[0] && CombatPhase.REVEAL != combatPhase) {
            ClearReadies();
            combatPhase = (CombatPhase)((int)combatPhase - 1);
        }
    }

    /// <summary>
    /// Polls every frame until every seated player is ready.
    /// </summary>
    private IEnumerator WaitToContinueCombat() {
        while (!Game.PlayersReady) {
            yield return null;
        }
    }

    /// <summary>
    /// Runs on every client and rereads the fighting pair from that client's own lane state. When
    /// only the troop strikes, its animation is awaited; otherwise the enemy strike is awaited and,
    /// if both strike, the troop animates alongside it. Only the master applies the result, then
    /// waits 1.2 s for it to show.
    /// </summary>
    private IEnumerator ClientFight(bool hiveAttacks, bool nortecAttacks) {
        Card enemy = CurrentDivision.lane.hiveLane[0];
        Card troop = instance.CurrentDivision.lane.NextTroop(null, enemy.fightsBackwards, enemy.fightsLowestHP);

        yield return StartCoroutine(CombatView());

        CombatCtx combat = new CombatCtx(enemy, troop, CurrentDivision.lane);
        combat.hiveAttacks = hiveAttacks;
        combat.nortecAttacks = nortecAttacks;

        if (!hiveAttacks) {
            yield return troop.view.StartCoroutine(troop.view.AnimateAttack(enemy.view));
        } else {
            if (nortecAttacks) {
                troop.view.StartCoroutine(troop.view.AnimateAttack(enemy.view));
            }
            yield return troop.view.StartCoroutine(enemy.view.AnimateAttack(troop.view));
        }

        if (PhotonNetwork.isMasterClient) {
            Card.ResolveCombat(combat);
            yield return new WaitForSeconds(1.2f);
        }
    }

    /// <summary>
    /// The master's CombatView sends this; clients run CombatView, which does not send again
    /// because they are not master.
    /// </summary>
    [PunRPC]
    private void RPC_CombatView() {
        StartCoroutine(CombatView());
    }

    [PunRPC]
    private void RPC_Fight(bool hiveAttacks, bool nortecAttacks) {
        Debug.Log("Received RPC_Fight");
        StartCoroutine(ClientFight(hiveAttacks, nortecAttacks));
    }

    /// <summary>
    /// On the master it also shows the combat view on every other client.
    /// </summary>
    public IEnumerator CombatView() {
        if (PhotonNetwork.isMasterClient) {
            photonView.RPC("RPC_CombatView", PhotonTargets.Others);
        }
        yield return StartCoroutine(GameController.CombatView());
    }

    /// <summary>
    /// Runs the lane's advancement through StartTimedCoroutine with 4.0 s, then moves combat on at
    /// once without waiting for players to ready up.
    /// </summary>
    private IEnumerator Advancement() {
        pauseCheck = true;
        yield return this.StartTimedCoroutine(CurrentDivision.lane.Advancement(), 4.0f);

        pauseCheck = false;

        NextCombatPhase();
    }

    /// <summary>
    /// The front enemy hits the base when no troop defends it. The combat view is shown and the
    /// attack animates on every client, the base takes the damage enemy.Overrun() returns, and the
    /// enemy is trashed. CheckGameState may end the game here, and combat moves on only if it did
    /// not.
    /// </summary>
    private IEnumerator Overrun() {
        pauseCheck = true;
        Card enemy = CurrentDivision.lane.hiveLane[0];

        //Show combat Zoom:
        yield return this.StartTimedCoroutine(CombatView(), 4.0f);

        //Client overrun animation:
        photonView.RPC("RPC_Overrun", PhotonTargets.Others);
        yield return new WaitForSeconds(0.5f);
        yield return enemy.view.StartTimedCoroutine(enemy.view.AnimateAttack(null), 4.0f);

        Chat.SystemMsg("Base was overrun by " + enemy.LogFullName(true));
        DealBaseDamage(enemy.Overrun());

        yield return new WaitForSeconds(0.5f);

        enemy.Trash(null, true);

        pauseCheck = false;

        CheckGameState();

        if (currentPhase != GamePhase.GAME_OVER) {
            NextCombatPhase();
        }
    }

    /// <summary>
    /// Each client animates its own front enemy attacking the base.
    /// </summary>
    [PunRPC]
    private void RPC_Overrun() {
        Card enemy = CurrentDivision.lane.hiveLane[0];
        enemy.view.StartCoroutine(enemy.view.AnimateAttack(null));
    }

    #endregion

    #region WRAP_UP_PHASE

    /// <summary>
    /// Runs when the game enters WRAP_UP; refills item decks emptied during the round.
    /// </summary>
    private IEnumerator WrapUp() {
        yield return StartCoroutine(RefillItemDecks());
    }

    #endregion

    #region GAME_OVER_CHECK

    /// <summary>
    /// Calls NextPhase after 0.75 s.
    /// </summary>
    private IEnumerator WaitForNextPhase() {
        yield return new WaitForSeconds(0.75f);
        NextPhase();
    }

    /// <summary>
    /// The master's single point for ending the game and moving it on. Base HP of 0 or less ends
    /// the game in defeat. Otherwise it waits while abilities are pending or a fight is running,
    /// and once every player is ready it advances either the game phase or, in COMBAT, the combat
    /// sub-phase. Notify calls it after cards and abilities are played, and Fight and Overrun call
    /// it when they finish.
    /// </summary>
    public static void CheckGameState() {
        if (!PhotonNetwork.isMasterClient) {
            //Only master checks the game state:
            return;
        }

        if (GamePhase.PRE_GAME == currentPhase || GamePhase.GAME_OVER == currentPhase) {
            //Nothing to check if the game isn't playing
            return;
        }

        if (baseHP <= 0) {
            Debug.Log("Calling gameOver");
            currentPhase = GamePhase.GAME_OVER;
            NotificationCenter.NetAnnounce(Notification.GAME_OVER);
            return;
        }

        if (currentPhase == GamePhase.GAME_OVER) {
            return;
        }

        if (instance.pendingAbilities.Count > 0) {
            return;
        }

        if (instance.DoFightCoroutine != null) {
            Debug.Log("FightCoroutine is up, returning");
            return;
        }

        //Don't check for phase progression unless all the players are ready:
        if (PlayersReady) {
            if (currentPhase != GamePhase.COMBAT) {
                CheckDeadCards(false);
                instance.NextPhase();
            } else {
                instance.NextCombatPhase();
            }
        }
    }

    #endregion

    /// <summary>
    /// Finds troop and hive cards in lanes that are dead. It iterates a copy of Card.cards, so the
    /// loop is not affected if that list changes while cards die. It calls Die on each one first,
    /// and only then trashes those still dead and not burned, so the effects of Die are applied
    /// before anything is trashed.
    /// </summary>
    private static void CheckDeadCards(bool debug = true) {
        var cards = new List<Card>(Card.cards);
        var deadCards = new List<Card>();
        foreach (Card card in cards) {
            if ((card.type == CardType.TROOP || card.type == CardType.HIVE)) {
                if (card.container && card.container.type == ContainerType.LANE && card.IsDead) {
                    string combatString = string.Empty;
                    foreach (Card c in CardsInCombat) {
                        combatString += c.name + " | ";
                    }
                    if (debug) {
                        Debug.LogError("Found dead card in lane: " + card, card);
                    }
                    card.Die();
                    deadCards.Add(card);
                }
            }
        }
        foreach (Card card in deadCards) {
            if (card.IsDead && !card.isBurned) {
                card.Trash(null, false);
            }
        }
    }

    /// <summary>
    /// Colour used for the base damage chat message.
    /// </summary>
    private static readonly Color32 BASE_COLOR = new Color32(0, 102, 255, 255);
    /// <summary>
    /// Subtracts dmg from baseHP and reports it in chat; a negative value raises baseHP, and only
    /// positive damage raises BASE_TOOK_DAMAGE. It does not end the game itself; CheckGameState
    /// does once baseHP reaches 0 or less.
    /// </summary>
    public static void DealBaseDamage(int dmg) {
        string msg = string.Format("<color=" + BASE_COLOR.ToHex() + ">Base took {0} damage</color>", dmg);
        Chat.SystemMsg(msg);
        baseHP -= dmg;
        if (dmg > 0) {
            NotificationCenter.NetAnnounce(Notification.BASE_TOOK_DAMAGE);
        }
    }

    /// <summary>
    /// Shared buffer returned by CardsInCombat and refilled on each read.
    /// </summary>
    private static List<Card> cardsInCombat = new List<Card>();
    
    /// <summary>
    /// List of non-immediate ability triggers from Cards that are waiting for the player to decide how/if
    /// they want to resolve them.
    /// </summary>
    private List<Ability> pendingAbilities = new List<Ability>();

    /// <summary>
    /// Face-down enemies revealed this turn or out of turn whose reveal effects still wait to
    /// resolve at the next REVEAL step.
    /// </summary>
    private List<Card> revealedEnemies = new List<Card>();

    /// <summary>
    /// Used to cache the combatPhase when a cardPlayed cuts off a phase that was set to WrapUp
    /// NOTE: THIS NEEDS TO BE CACHED BY ANY FUNCTION THAT SETS COMBAT_PHASE TO WRAPUP
    /// </summary>
    private CombatPhase lastCombatPhase = CombatPhase.NONE;

    /// <summary>
    /// Handles the notifications RPC_StartGame subscribes to. Ability notifications carry object[]
    /// { PhotonView of the card, ability index }, HIVE_REVEALED carries the revealed card's
    /// PhotonView. Any exception is logged and not passed back to the sender.
    /// </summary>
    public virtual void Notify(Notification n, object data) {
        try {
            //Display Ability Icon on owner platform
            if (n == Notification.ABILITY_TRIGGERED) {
                abilityTriggered = true;
                object[] o = (object[])data;

                Card c = ((PhotonView)o[0]).GetComponent<Card>();
                int idx = (int)o[1];
                Debug.Log("Ability triggered from card: " + c + " at index: " + idx);

                // Abilities of items equipped to hive cards never pause the game.
                if (c.type == CardType.ITEM) {
                    ItemCard item = c as ItemCard;
                    if (item.equipee && item.equipee.type == CardType.HIVE) {
                        return;
                    }
                }

                // Abilities with targets or an optional resolution make the owner unready and join
                // pendingAbilities, which holds up CheckGameState and NextCombatPhase until
                // ABILITY_PLAYED or ABILITY_CANCELED removes them.
                if (c.triggeredAbilities[idx].numTargets > 0 || c.triggeredAbilities[idx].optionalResolution) {
                    //Pause the game until this ability is resolved/canceled
                    c.owner.controller.SetReady(false);
                    pendingAbilities.Add(c.triggeredAbilities[idx]);
                }
            }

            //Remove Ability Icon on owner platform
            if (n == Notification.ABILITY_PLAYED) {
                object[] o = (object[])data;

                Card c = ((PhotonView)o[0]).GetComponent<Card>();
                int idx = (int)o[1];
                // Out-of-range indices are ignored; removing an ability that is not pending does
                // nothing.
                if (idx >= 0 && idx < c.triggeredAbilities.Count) {
                    Ability a = c.triggeredAbilities[idx];
                    pendingAbilities.Remove(a);
                }
                CheckGameState();
            }

            if (n == Notification.ABILITY_CANCELED) {
                object[] o = (object[])data;

                Card c = ((PhotonView)o[0]).GetComponent<Card>();
                int idx = (int)o[1];
                if (idx >= 0 && idx < c.triggeredAbilities.Count) {
                    Ability a = c.triggeredAbilities[idx];
                    pendingAbilities.Remove(a);
                }
                CheckGameState();
            }

            if (n == Notification.CARD_PLAYED) {
                CheckGameState();
            }

            // Master only, during COMBAT. An enemy revealed by something other than the normal
            // REVEAL step is queued for its effects, the current sub-phase is saved in
            // lastCombatPhase, and combat switches to REVEAL so NextCombatPhase resolves the
            // effects and then returns to the saved sub-phase.
            if (n == Notification.HIVE_REVEALED) {
                //Process FX when a hive is revealed out of turn:
                if (!PhotonNetwork.isMasterClient) {
                    return;
                }

                if (currentPhase == GamePhase.COMBAT) {
                    Card revealedCard = ((PhotonView)data).GetComponent<Card>();
                    if (revealedCard != revealedEnemy) {
                        Debug.LogFormat(revealedCard, "Enemy '{0}' revealed out of turn, process it", revealedCard);

                        ClearReadies();

                        revealedEnemies.Add(revealedCard);

                        lastCombatPhase = combatPhase;
                        if (combatPhase != CombatPhase.REVEAL) {
                            combatPhase = CombatPhase.REVEAL;
                            NotificationCenter.NetAnnounce(Notification.COMBAT_PHASE_STARTED, (int)combatPhase, PhotonTargets.All);
                        }
                    }
                }
            }

            // The base loses floor(baseHP / (divisions.Count + 1)): 30 HP with 2 divisions in the
            // list loses 10, leaving 20.
            if (n == Notification.DIVISION_REMOVED) {
                if (PhotonNetwork.isMasterClient) {
                    baseHP -= Mathf.FloorToInt((float)Game.baseHP / (float)(divisions.Count + 1));
                }
            }
        } catch (System.Exception e) {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Puts the player in its slot, parents it under the Game object, and updates room visibility
    /// since the lobby may now be full.
    /// </summary>
    public static void AddPlayer(Player p, int slot) {
        instance.players[slot] = p;
        p.transform.SetParent(instance.transform);
        CheckRoomVisibility();
    }

    /// <summary>
    /// Clears the first slot holding this player and updates room visibility.
    /// </summary>
    public static void RemovePlayer(Player p) {
        for (int i = 0; i < MAX_PLAYERS; i++) {
            if (instance.players[i] == p) {
                instance.players[i] = null;
                break;
            }
        }
        CheckRoomVisibility();
    }

    /// <summary>
    /// Combat order comes from the order of this list, rotated by firstDivision.
    /// </summary>
    public static void AddDivision(Division d) {
        Debug.Log("Division added: " + d);
        instance.divisions.Add(d);
    }

    /// <summary>
    /// During a game on the master, firstDivision keeps pointing at the same division. [A, B, C]
    /// with first 2 (C): removing A gives first 1, still C. Removing C itself leaves index 2, which
    /// wraps to 0. Before the first DRAW it stays -1 and is then chosen at random. The new order is
    /// sent to all clients.
    /// </summary>
    public static void RemoveDivision(Division d) {
        //Game doesnt actually check for death/disconnects until Wrap-Up before combat
        //when we remove a mid-combat disconnection, we need to make sure we handle first divisions correctly:
        if (PhotonNetwork.isMasterClient && Game.currentPhase != GamePhase.PRE_GAME) {
            //The divisions after the removed one move down a place: the first division keeps its turn, and the one after a removed first division takes it
            if (instance.divisions.Contains(d) && instance.divisions.IndexOf(d) < instance.firstDivision) {
                instance.firstDivision--;
            }
            instance.divisions.Remove(d);
            instance.firstDivision = instance.firstDivision >= instance.divisions.Count ? 0 : instance.firstDivision;

            if (instance.firstDivision == -1) {
                //Select first division of combat randomly at Game Start
                instance.firstDivision = UnityEngine.Random.Range(0, instance.divisions.Count);
            }


            //Send info about next first division to all clients
            instance.photonView.RPC("RPC_OrderDivisionsForCombat", PhotonTargets.All, instance.firstDivision);
        } else {
            instance.divisions.Remove(d);
        }
    }

    /// <summary>
    /// Linear search by controller; returns null when the player has no division yet.
    /// </summary>
    public static Division DivisionForPlayer(Player p) {
        foreach (Division d in instance.divisions) {
            if (d.controller == p) {
                return d;
            }
        }
        return null;
    }

    /// <summary>
    /// Streams the shared counters from the view's owner to the other clients. Writes and reads
    /// must stay in the same order and with the same types. Received phases go through the
    /// properties, so clients log changes too.
    /// </summary>
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
        if (stream.isWriting) {
            //Send data:
            stream.Serialize(ref Game.baseHP);
            stream.Serialize(ref Game.wave);
            stream.Serialize(ref Game.round);
            int phase = (int)currentPhase;
            stream.Serialize(ref phase);
            phase = (int)combatPhase;
            stream.Serialize(ref phase);
            stream.Serialize(ref firstDivision);
            stream.Serialize(ref currentDivision);
        } else {
            //Receive data:
            stream.Serialize(ref Game.baseHP);
            stream.Serialize(ref Game.wave);
            stream.Serialize(ref Game.round);
            int phase = 0;
            stream.Serialize(ref phase);
            currentPhase = (GamePhase)phase;
            stream.Serialize(ref phase);
            combatPhase = (CombatPhase)phase;
            stream.Serialize(ref firstDivision);
            stream.Serialize(ref currentDivision);
        }
    }

    /// <summary>
    /// Asks the master to buy the card for the division, using PhotonView IDs because objects
    /// cannot be passed in the RPC.
    /// </summary>
    public void AcquireCardRequest(NortecCard card, Division division, bool canUndo = true) {
        photonView.RPC("RPC_AcquireCardRequest", PhotonTargets.MasterClient, card.photonView.viewID, division.photonView.viewID, canUndo);
    }

    [PunRPC]
    protected void RPC_AcquireCardRequest(int cardViewID, int divisionViewID, bool canUndo) {
        NortecCard card = PhotonView.Find(cardViewID).GetComponent<NortecCard>();
        Division div = PhotonView.Find(divisionViewID).GetComponent<Division>();

        //Check if the request is still valid (the card is still on the dashboard)
        if (card.container.type != ContainerType.ALIEN_DECK) {
            Debug.LogWarning("Sorry, the card " + card + " is on container " + card.container + " from "+card.Owner);
            photonView.photonView.RPC("RPC_CancelAcquireCard", div.controller.photonPlayer, cardViewID, card.container.photonView.viewID);
            return;
        }

        //Check if the division has the money to acquire the card
        if (card.cost > div.Xenosathem && !DEBUG_MODE) {
            Debug.LogWarning("Sorry, the division " + div + " cant afford card " + card);
            photonView.photonView.RPC("RPC_CancelAcquireCard", div.controller.photonPlayer, cardViewID, card.container.photonView.viewID);
            return;
        }

        //Process the card acquire
        if (!Game.instance.DEBUG_MODE) {
            div.Xenosathem -= Mathf.Max(card.cost, 0);
        }
        photonView.photonView.RPC("RPC_AcquireCard", div.controller.photonPlayer, cardViewID, divisionViewID, canUndo);
    }

    /// <summary>
    /// Tells the requesting client's listeners the purchase was refused, with the card's current
    /// container.
    /// </summary>
    [PunRPC]
    protected void RPC_CancelAcquireCard(int cardViewID, int containerID) {
        NotificationCenter.Announce(Notification.CARD_ACQUIRE_CANCELED, new object[] { cardViewID, containerID });
    }

    /// <summary>
    /// Tells the requesting client's listeners the purchase went through.
    /// </summary>
    [PunRPC]
    protected void RPC_AcquireCard(int cardViewID, int divisionViewID, bool canUndo) {
        NotificationCenter.Announce(Notification.CARD_ACQUIRED, new object[] { cardViewID, divisionViewID, canUndo });
    }

    /// <summary>
    /// Division picks are only possible in PRE_GAME; the pick goes to every client so all of them
    /// check for conflicts.
    /// </summary>
    public static void SelectDivision(CardID divisionID, PhotonPlayer p) {
        if (currentPhase != GamePhase.PRE_GAME) {
            return;
        }
        instance.photonView.RPC("RPC_SelectDivision", PhotonTargets.All, (int)divisionID, p);
    }

    /// <summary>
    /// Runs on every client. A division already taken makes the call stop here, with a warning if
    /// someone else holds it. A player switching divisions loses the old one unless soloPlay is on.
    /// Only the master then instantiates the prefab, whose path uses the CardID enum name, with the
    /// player's slot as instantiation data; CardID.NONE means a random choice and creates nothing.
    /// </summary>
    [PunRPC]
    protected void RPC_SelectDivision(int divisionID, PhotonPlayer p) {
        //If the division has already been chosen by someone else:
        foreach (Division d in instance.divisions) {
            if ((int)d.id == divisionID) {
                Debug.Log("instance.divisions already contains that division!");
                if (p != d.controller.photonPlayer) {
                    Debug.LogWarning("Division chosen twice, failing silently");
                }
                return;
            }

            //If the user already has a division selected and is trying to switch:
            if (d.controller.photonPlayer == p && !Game.soloPlay) {
                d.RemoveFromGame();
                break;
            }
        }

        //Only the Master Client should actually instantiate the Division prefab here (Other players will receive the OnPhotonInstantiate call)
        if (!PhotonNetwork.isMasterClient) {
            return;
        }

        if (divisionID == (int)CardID.NONE) {
            //Random Division chosen
            return;
        }

        // If the player is in no slot, nextSlot ends at MAX_PLAYERS (4).
        int nextSlot = 0;
        for (nextSlot = 0; nextSlot < MAX_PLAYERS; nextSlot++) {
            if (instance.players[nextSlot] && instance.players[nextSlot].photonPlayer == p) {
                break;
            }
        }

        object[] initData = new object[1];
        initData[0] = nextSlot;

        PhotonNetwork.InstantiateSceneObject("Cards/Divisions/" + (CardID)divisionID, Vector3.zero, Quaternion.identity, 0, initData);
    }

    /// <summary>
    /// Buffered via the server, so players who join later replay every toggle in the same order as
    /// everyone else.
    /// </summary>
    public static void ToggleSlot(int index) {
        instance.photonView.RPC("RPC_ToggleSlot", PhotonTargets.AllBufferedViaServer, index);
    }

    [PunRPC]
    public void RPC_ToggleSlot(int index) {
        if (index < 0 || index >= instance.closedSlots.Length) {
            Debug.LogWarning("RPC_ToggleSlot received invalid slot index: " + index);
            return;
        }

        instance.closedSlots[index] = !instance.closedSlots[index];

        //Update max player count:
        if (PhotonNetwork.isMasterClient) {
            int numClosed = 0;
            foreach (bool closed in closedSlots) {
                if (closed) {
                    numClosed++;
                }
            }
            room.maxPlayers = MAX_PLAYERS - numClosed;
            CheckRoomVisibility();
        }
    }

    /// <summary>
    /// Hides the room after the game has started, or in the lobby when filled slots equal
    /// maxPlayers; otherwise the room is visible.
    /// </summary>
    private static void CheckRoomVisibility() {
        int numFilled = 0;

        for (int i = 0; i < MAX_PLAYERS; i++) {
            if (instance.players[i]) {
                numFilled++;
            }
        }

        if (currentPhase != GamePhase.PRE_GAME) {
            //Always have the room as 'not visible' once the game as started
            instance.room.visible = false;
        } else if (numFilled == instance.room.maxPlayers) {
            //Hide the room if the max number of available slots is filled (this excludes disabled slots)
            instance.room.visible = false;
        } else {
            instance.room.visible = true;
        }
    }

    /// <summary>
    /// Called directly by Initialize for the master in slot 0, and as an RPC for each joining
    /// player with the slot the master chose.
    /// </summary>
    [PunRPC]
    public void CreateLocalPlayer(int slot) {
        Debug.Log("CreateLocalPlayer RPC, slot: " + slot);
        Player.Initialize(slot);
    }

    /// <summary>
    /// Sets the phase through the logging property.
    /// </summary>
    [PunRPC]
    protected void RPC_SetPhase(int phase) {
        currentPhase = (GamePhase) phase;
    }

    /// <summary>
    /// Sets the combat sub-phase through the logging property.
    /// </summary>
    [PunRPC]
    protected void RPC_SetCombatPhase(int phase) {
        combatPhase = (CombatPhase)phase;
    }

    /// <summary>
    /// The setter does not write the field; it sends RPC_SetWave to all clients, the caller
    /// included, and they write it there.
    /// </summary>
    public static int Wave {
        get { return wave; }
        set {
            instance.photonView.RPC("RPC_SetWave", PhotonTargets.All, value);
        }
    }

    [PunRPC]
    protected void RPC_SetWave(int w) {
        Game.wave = w;
    }

    /// <summary>
    /// Same pattern as Wave: the setter sends RPC_SetRound to all clients.
    /// </summary>
    public static int Round {
        get { return round; }
        set {
            instance.photonView.RPC("RPC_SetRound", PhotonTargets.All, value);
        }
    }


    [PunRPC]
    protected void RPC_SetRound(int r) {
        Game.round = r;
    }

    /// <summary>
    /// Master only: the new player gets the first slot that is neither taken nor closed, and its
    /// own client creates its player there.
    /// </summary>
    private void OnPhotonPlayerConnected(PhotonPlayer newPlayer) {
        Debug.Log("OnPhotonPlayerConnected" + newPlayer.ID);

        if (PhotonNetwork.isMasterClient) {
            int nextSlot = 0;
            while (this.players[nextSlot] != null || this.closedSlots[nextSlot]) {
                nextSlot++;
            }

            photonView.RPC("CreateLocalPlayer", newPlayer, nextSlot);
        }

    }
    
    /// <summary>
    /// Logged as an exception so disconnects show up in error logs. The master then clears the slot
    /// of the player who left, if it finds one.
    /// </summary>
    private void OnPhotonPlayerDisconnected(PhotonPlayer oldPlayer) {
        Debug.Log("OnPhotonPlayerDisconnected " + oldPlayer.ID);
        Debug.LogException(new System.Exception("PlayerDisconnected - " + (PhotonNetwork.isMasterClient ? "server" : "client")));

        if (PhotonNetwork.isMasterClient) {
            int i = 0;
            while (i < players.Length && (players[i] == null || this.players[i].photonPlayer != oldPlayer)) {
                i++;
            }

            if (i < players.Length) {
                players[i] = null;
            }
        }
    }

    /// <summary>
    /// Leaving the room ends the match locally by destroying the Game object.
    /// </summary>
    private void OnLeftRoom() {
        Destroy(Game.instance.gameObject);
    }

    public static bool IsSlotClosed(int index) {
        return instance.closedSlots[index];
    }

    /// <summary>
    /// Returns the room name rather than the GameObject name.
    /// </summary>
    public string name {
        get {
            return room.name;
        }
    }

    /// <summary>
    /// True when every seated player is ready; empty slots are ignored, so with no players it is
    /// true.
    /// </summary>
    public static bool PlayersReady {
        get {
            foreach (Player p in Game.instance.players) {
                if (p && !p.ready) {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// An out-of-range index is logged and clamped to the last ordered division: with 3 divisions
    /// an index of 3 becomes 2.
    /// </summary>
    public Division CurrentDivision {
        get {
            if (currentDivision < 0 || currentDivision >= orderedDivisions.Count) {
                Debug.LogException(new System.ArgumentOutOfRangeException(string.Format("currentDivision is {0} and division count is {1}", currentDivision, orderedDivisions.Count)));
                currentDivision = orderedDivisions.Count - 1;
            }
            return orderedDivisions[currentDivision];
        }
    }

    /// <summary>
    /// On the master the setter also publishes the IDs as a comma-separated room property, in the
    /// same format as GetInitializationData; other clients only store the list.
    /// </summary>
    public List<Expansion> Expansions {
        get {
            return expansions;
        }
        set {
            expansions = value;
            if (PhotonNetwork.isMasterClient) {
                Hashtable customProps = new Hashtable();

                string eString = string.Empty;
                foreach (Expansion e in expansions) {
                    if (eString.Length == 0) {
                        eString += (int)e.id;
                    } else {
                        eString += "," + (int)e.id;
                    }
                }
                customProps["expansions"] = eString;
                room.SetCustomProperties(customProps);
            }
        }
    }

    /// <summary>
    /// On the master the setter also stores the difficulty as an int room property.
    /// </summary>
    public GameDifficulty Difficulty {
        get {
            return difficulty;
        }
        set {
            difficulty = value;

            if (PhotonNetwork.isMasterClient) {
                //Save this ability to the game
                Hashtable customProps = new Hashtable();
                customProps["difficulty"] = (int)difficulty;
                room.SetCustomProperties(customProps);
            }
        }
    }

    /// <summary>
    /// A membership test on this game's expansions; RPC_RandomizeDivision uses it to filter
    /// divisions.
    /// </summary>
    public bool IsExpansionAllowed(Expansion e) {
        return expansions.Contains(e);
    }

    /// <summary>
    /// Display name of the game phase; GAME_OVER reads as Victory while baseHP is above 0 and as
    /// Defeat otherwise.
    /// </summary>
    public string PhaseName {
        get {
            string phaseName = string.Empty;
            switch (currentPhase) {
                case GamePhase.PRE_GAME: phaseName = "Pre-game"; break;
                case GamePhase.GAME_START: phaseName = "Game Starting"; break;
                case GamePhase.DRAW: phaseName = "Draw Phase"; break;
                case GamePhase.ACQUIRE: phaseName = "Acquire Phase"; break;
                case GamePhase.DEPLOY: phaseName = "Deploy Phase"; break;
                case GamePhase.COMBAT: phaseName = "Combat Phase"; break;
                case GamePhase.WRAP_UP: phaseName = "Wrap-up Phase"; break;
                case GamePhase.GAME_OVER: phaseName = (baseHP > 0) ? "Victory" : "Defeat"; break;
            }

            return phaseName;
        }
    }

    /// <summary>
    /// Display name of the combat sub-phase; NONE and any unlisted value give an empty string.
    /// </summary>
    public string CombatPhaseName {
        get {
            string phaseName = string.Empty;
            switch (combatPhase) {
                case CombatPhase.REVEAL: phaseName = "Reveal"; break;
                case CombatPhase.FIGHT: phaseName = "Fight"; break;
                case CombatPhase.ADVANCEMENT: phaseName = "Advancement"; break;
                case CombatPhase.REACTION: phaseName = "Reaction"; break;
                case CombatPhase.WRAP_UP: phaseName = "Wrap-up"; break;
                case CombatPhase.COMBAT_START: phaseName = "Combat Start"; break;
            }

            return phaseName;
        }
    }

    #region analytics

    /// <summary>
    /// Set in RPC_StartGame; a match stop is only reported for a match that started.
    /// </summary>
    bool started = false;

    private void OnApplicationQuit() {
        if (started) {
            CoreApplication.Instance.AnalyticsManager.MatchStop(this, "quit");
        }
    }

    private void OnConnectionFail(DisconnectCause cause) {
        if (started) {
            CoreApplication.Instance.AnalyticsManager.MatchStop(this, "network_error");
        }
    }

    #endregion
}
