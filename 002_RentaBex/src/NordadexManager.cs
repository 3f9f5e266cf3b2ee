/*
 * Keeps one persistent Unity object that takes the player from sign-in to being ready for online
 * play, then tracks lobby players, buddy and ignore lists, and game invitations. Update calls
 * CheckNextStep every frame. CheckNextStep walks a fixed sequence: public token, private token,
 * ServerConnection creation, connection, server authentication, lobby entry and Photon connection.
 * Each failed step retries on its own timer, and Ready is set only when all steps pass. Token
 * callbacks from the OAuth gate start stats loading and create the ServerConnection, whose events
 * then fill LocalPlayer, the buddy and ignore lists and the lobby player list. Invitations travel
 * as chat text, are parsed into pendingInvitations, and are accepted by joining the named Photon
 * room.
 */
using System.Collections;
using System.Collections.Generic;
using System;

using UnityEngine;
using UnityEngine.SceneManagement;

using com.zenmerix;
using com.zenmerix.async;
using RentaBex.PlayReal.Plugin.Network;
using RentaBex.Common.Plugin.Domain.Data;
using RentaBex.CrossPromo.Plugin.Domain;
using TorsaNix.Foundation;
using TorsaNix.OAuth2;
using TorsaNix.RestApi;
using TorsaNix.Web;

using PlayRealConnectionState = RentaBex.PlayReal.Plugin.Network.ConnectionState;

public class NordadexManager : MonoBehaviour
{
    #region amplitude

    public string AmplitudeAPIKeyDev;
    public string AmplitudeAPIKeyProd;

    #endregion



    internal ServerConnection ServerConnection;
    /// <summary>
    /// Set by Logout and cleared by the next disconnect event, so that one disconnect is treated as
    /// expected and is neither reported nor forwarded to DisconnectedFromSS.
    /// </summary>
    public bool loggingOut = false;

    private Player localPlayer;

    internal Stats stats;

    public List<Player> buddies = new List<Player>();
    public List<Player> ignoredPlayers = new List<Player>();
    /// <summary>
    /// Players the server last reported in the lobby, minus the local player. It is replaced as a
    /// whole on each lobby list event and is the source for lobbyPlayers, Photon friend queries and
    /// invite candidates.
    /// </summary>
    public List<SmallPlayer> playersInLobby;
    /// <summary>
    /// Last list reference read from PhotonNetwork.Friends. Update compares references, so a new
    /// list object from Photon triggers a status refresh while in-place changes do not.
    /// </summary>
    private List<FriendInfo> PhotonFriends;
    /// <summary>
    /// Reusable buffer of player ids as strings for PhotonNetwork.FindFriends; it is reallocated
    /// only when the lobby size changes.
    /// </summary>
    string[] photonFriendNames = new string[0];

    public List<LobbyPlayer> lobbyPlayers;
    /// <summary>
    /// Time of the last lobby player list. It is 0 before any list, and -1 after entering the lobby
    /// or after a timeout, which keeps Update's 10 second staleness check off until a fresh list
    /// arrives.
    /// </summary>
    float lobbyPlayerListUpdated = 0;

    public List<GameInvitation> pendingInvitations = new List<GameInvitation>();
    public int invitationsSent;
    public bool acceptedInvitation;

    /// <summary>
    /// Invitation accepted while in a game, held until the Xeno scene loads or until
    /// AcceptInvitation is called again with the same invitation.
    /// </summary>
    private GameInvitation gameToJoin;
    public bool insideLobby;

    static Action<Dictionary<string, string>, WebError> ResetPasswordCompletedEvent;

    public event Action OnPlayerListUpdated;
    public event Action<GameInvitation> OnInvitationRecieved;
    public event Action<OAuthError> AuthenticationComplete;
    public event Action<OAuthError> PublicTokenRecieved;
    public event Action<OAuthError> PrivateTokenRecieved;
    /// <summary>
    /// These three are filled by the SSO handler installed in InitRest. Authenticate uses
    /// authenticateAction, and OnAuthenticationComplete calls onSSOSucceededAction on success.
    /// </summary>
    public Action<String, String, Action<OAuthError>> authenticateAction;
    public Action onSSOSucceededAction;
    public Action onSSOAbortAction;
    /// <summary>
    /// Per-step retry countdowns used by CheckNextStep, each reduced by Time.deltaTime and re-armed
    /// when it goes negative: lobby entry every 10 seconds, public token and Photon every 5.
    /// </summary>
    float ssLobbyTimer;
    float publicTokenTimer;
    float photonTimer;
    /// <summary>
    /// Starts at 1, so the first server connection attempt happens about a second after the earlier
    /// steps pass; later waits grow with nordadexTryCount.
    /// </summary>
    float nordadexTimer = 1;
    int nordadexTryCount;

    /// <summary>
    /// Mirrors the last CheckNextStep result; it is false during each call until every step has
    /// passed.
    /// </summary>
    public bool Ready = false;

    #region properties

    public static NordadexManager instance { get; private set; }

    /// <summary>
    /// Keeps a single instance: a later copy destroys its own object before registering anything.
    /// The surviving one persists across scene loads and listens for them so it can resume a
    /// deferred invitation.
    /// </summary>
    void Awake()
    {
        if (instance)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(gameObject);

        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    /// <summary>
    /// Returns null when CoreApplication has no instance yet; members that use the gate dereference
    /// it directly, so they expect CoreApplication to exist.
    /// </summary>
    public OAuthGateSteam OAuthGate
    {
        get
        {
            if (CoreApplication.Instance != null)
                return CoreApplication.Instance.OAuthGate;
            return null;
        }
    }

    public User UserDetails { get { return OAuthGate.UserDetails; } }

    public NetworkParameters NetworkParameters
    {
        get
        {
            if (CoreApplication.Instance != null)
                return CoreApplication.Instance.NetworkParameters;
            return null;
        }
    }

    /// <summary>
    /// Setting a player also pushes its id to NetworkManager as authentication values. Setting null
    /// leaves those values as they were, which is why Logout removes them separately.
    /// </summary>
    public Player LocalPlayer
    {
        get { return localPlayer; }
        set
        {
            localPlayer = value;

            if (localPlayer != null)
            {
                NetworkManager.SetAuthValues(localPlayer.w_w_w_id, true);
            }
        }
    }
    #endregion


    #region delegates

    /// <summary>
    /// Result of the login started in Authenticate; only a successful result runs the SSO success
    /// action, and it does so before subscribers are told.
    /// </summary>
    private void OnAuthenticationComplete(OAuthError authError)
    {
        if (authError == null)
            onSSOSucceededAction();

        if (AuthenticationComplete != null)
            AuthenticationComplete(authError);
    }

    private void OnPublicTokenRecieved(OAuthError authError)
    {
        if (PublicTokenRecieved != null)
            PublicTokenRecieved(authError);
    }

    /// <summary>
    /// On success, names the local player from the gate's user details, starts loading stats,
    /// creates the ServerConnection and tags analytics with the user id. Failures show the error
    /// description for one second. Subscribers are notified in both cases, after this work.
    /// </summary>
    private void OnPrivateTokenRecieved(OAuthError authError)
    {
        if (authError == null)
        {
            Xenoshyft.Player.LocalPlayerName = UserDetails.LoginName;
            LoadStats();
            InitSS();
            Amplitude.Instance.setUserId(UserDetails.UserId.ToString());
        }
        else
            StatusPanel.ShowMessage(authError.error_description, StatusMessageType.ERROR, 1.0f);

        if (PrivateTokenRecieved != null)
            PrivateTokenRecieved(authError);
    }

    #endregion

    #region  init

    void Start()
    {
        // Client identification goes on the shared NetworkParameters that ServerConnection and the
        // web endpoints are later built with.
        NetworkParameters.ClientId = "XENO-ANDROID";
        NetworkParameters.ClientSecret = "YOUR_CLIENT_SECRET";
        InitAmplitude();
    }

    /// <summary>
    /// Disconnects and disposes the server connection when this object is disabled or destroyed.
    /// </summary>
    void OnDisable()
    {
        // Clean up
        if (ServerConnection != null)
        {
            ServerConnection.Disconnect();
            ServerConnection.Dispose();
        }
    }

    void Update()
    {
        // Reference comparison: only a new friends list object from Photon triggers
        // UpdatePhotonFriends.
        if (PhotonFriends != PhotonNetwork.Friends)
        {
            PhotonFriends = PhotonNetwork.Friends;
            UpdatePhotonFriends();
        }

        CheckNextStep();

        // Leaves the lobby and drops the server connection when the last player list is more than
        // 10 seconds old. Setting -1 stops this from repeating until a new list comes in.
        if (insideLobby && lobbyPlayerListUpdated > 0 && Time.time - lobbyPlayerListUpdated > 10)
        {
            ExitLobby();
            ServerConnection.Disconnect();
            lobbyPlayerListUpdated = -1;
        }
    }

    // Initialize the Nordadex rest API.
    private void InitRest()
    {
        var gate = OAuthGate;
        // Nothing to do once a private token is held.
        if (gate.HasPrivateToken)
            return;

        // With a stored refresh token, the private token is requested directly and the public
        // token and SSO handler steps are skipped. A throw from the request is shown and logged
        // instead of propagating.
        if (!string.IsNullOrEmpty(gate.RefreshToken))
        {
            try
            {
                gate.GetPrivateAccessToken(OnPrivateTokenRecieved);
            }
            catch (Exception ex)
            {
                StatusPanel.ShowMessage(ex.Message, StatusMessageType.ERROR, 5);
                Debug.LogException(ex);
            }
            return;
        }

        // Without a refresh token: request a public token, install the SSO handler that captures
        // the login callbacks used by Authenticate, then request the private token.
        gate.GetPublicAccessToken(OnPublicTokenRecieved);
        gate.SetSSOHandler((authenticateAction, onSSOSucceededAction, onSSOAbortAction) =>
        {
            this.authenticateAction = authenticateAction;
            this.onSSOSucceededAction = onSSOSucceededAction;
            this.onSSOAbortAction = onSSOAbortAction;
        });
        try
        {
            gate.GetPrivateAccessToken(OnPrivateTokenRecieved);
        }
        catch (Exception ex)
        {
            StatusPanel.ShowMessage(ex.Message, StatusMessageType.ERROR, 5);
            Debug.LogException(ex);
        }
    }

    // Initialize the Nordadex server functions.
    internal void InitSS()
    {
        // Creates the connection and wires its events only once; later calls, from CheckNextStep
        // or a repeated private token callback, keep the existing connection.
        if (ServerConnection == null)
        {
            ServerConnection = new ServerConnection(NetworkParameters);
            ServerConnection.ConnectedToServerEvent += ServerConnection_ConnectedToServerEvent;
            ServerConnection.DisconnectedFromServerEvent += ServerConnection_DisconnectedFromServerEvent;
            ServerConnection.ReconnectedToServerEvent += ServerConnection_ReconnectedToServerEvent;
            ServerConnection.CantReconnectToServerEvent += ServerConnection_CantReconnectToServerEvent;
            ServerConnection.AsyncConnectedEvent += ServerConnection_AsyncConnectedEvent;
            ServerConnection.AsyncConnectionErrorEvent += ServerConnection_AsyncConnectionErrorEvent;
            ServerConnection.LobbyEnteredEvent += ServerConnection_LobbyEnteredEvent;
            ServerConnection.LobbyExitedEvent += ServerConnection_LobbyExitedEvent;
            ServerConnection.LobbyJoinDeniedEvent += ServerConnection_LobbyJoinDeniedEvent;
            ServerConnection.LobbyGameListEvent += ServerConnection_LobbyGameListEvent;
            ServerConnection.LobbyNewPlayerEvent += ServerConnection_LobbyNewPlayerEvent;
            ServerConnection.LobbyPlayerInfoEvent += ServerConnection_LobbyPlayerInfoEvent;
            ServerConnection.LobbyPlayerListEvent += ServerConnection_LobbyPlayerListEvent;
            ServerConnection.AsyncBuddyListContentEvent += ServerConnection_AsyncBuddyListContentEvent;
            ServerConnection.AsyncBuddyAddedEvent += ServerConnection_AsyncBuddyAddedEvent;
            ServerConnection.AsyncBuddyRemovedEvent += ServerConnection_AsyncBuddyRemovedEvent;
            ServerConnection.AsyncIgnoreListContentEvent += ServerConnection_AsyncIgnoreListContentEvent;
            ServerConnection.AsyncIgnoreAddedEvent += ServerConnection_AsyncIgnoreAddedEvent;
            ServerConnection.AsyncIgnoreRemovedEvent += ServerConnection_AsyncIgnoreRemovedEvent;
            ServerConnection.ClientChatEvent += ServerConnection_ClientChatEvent;
        }
    }
    #endregion


    #region invite and chat
    /// <summary>
    /// Invitation chat format is /invite:&lt;target id&gt;:&lt;room&gt;:&lt;expansions&gt;, which
    /// ProcessInvite splits on colons.
    /// </summary>
    const string InviteToken = "/invite:";
    const string RejectToken = "/reject:";

    private void ServerConnection_ClientChatBlockedEvent(ClientChatBlockedRequest clientChatBlockedRequest)
    {
    }

    /// <summary>
    /// Photon room-join callback; joining a multiplayer room discards all pending invitations.
    /// </summary>
    void OnJoinedRoom()
    {
        if (!Game.soloPlay)
            pendingInvitations.Clear();
    }

    private void ServerConnection_ClientChatEvent(ClientChatRequest clientChatRequest)
    {
        ProcessChat(clientChatRequest.text, clientChatRequest.sender.name, clientChatRequest.sender.w_w_w_id);
    }

    /// <summary>
    /// Only invite messages are handled; all other chat text is ignored here.
    /// </summary>
    public void ProcessChat(string text, string senderName, int senderId)
    {
        if (IsInviteMessage(text))
        {
            var invitation = ProcessInvite(text, senderName, senderId);
            if (invitation == null)
                return;

            // A sender has at most one pending invitation; a repeat invite from the same sender
            // overwrites the room and expansions of the earlier one instead of adding a second
            // entry, and that listed entry is the one shown.
            int previousIndex = pendingInvitations.FindIndex(i => i.senderId == senderId);
            if (previousIndex >= 0)
            {
                pendingInvitations[previousIndex].roomName = invitation.roomName;
                pendingInvitations[previousIndex].expansions = invitation.expansions;
                invitation = pendingInvitations[previousIndex];
            }
            else
            {
                pendingInvitations.Add(invitation);
            }

            // The event fires only when this is the single pending invitation; with more queued,
            // the others wait for CheckPendingInvitations.
            if (pendingInvitations.Count <= 1 && OnInvitationRecieved != null)
                OnInvitationRecieved(invitation);
        }
    }

    public static bool IsInviteMessage(string message)
    {
        return message.StartsWith(InviteToken);
    }

    public static bool IsRejectMessage(string message)
    {
        return message.StartsWith(RejectToken);
    }

    /// <summary>
    /// Rejects text that does not split into exactly four parts, so a room name or expansion string
    /// containing a colon is dropped. For /invite:42:Alpha:base the parts are /invite, 42, Alpha
    /// and base.
    /// </summary>
    GameInvitation ProcessInvite(string text, string senderName, int senderId)
    {
        var components = text.Split(':');
        if (components.Length != 4)
            return null;

        int localID = 0;
        // An unparsable id leaves 0, which the next check rejects, along with messages aimed at
        // another player or arriving before LocalPlayer is set.
        int.TryParse(components[1], out localID);

        if (LocalPlayer == null || localID != LocalPlayer.w_w_w_id || localID == 0)
            return null;

        //ensure sender is not in the ignore list
        if (ignoredPlayers.FindIndex(p => p.w_w_w_id == senderId) >= 0)
            return null;

        string roomName = components[2];
        string expansions = components[3];
        return new GameInvitation(senderName, senderId, roomName, expansions);
    }

    /// <summary>
    /// Sent as a multicast chat, so every connected client receives it and each keeps it only if
    /// the embedded id matches its own player.
    /// </summary>
    public void SendInvitationMessage(string roomName, string expansions, int playerId)
    {
        ServerConnection.MultiCastChatRequest(String.Format("{0}{1}:{2}:{3}", InviteToken, playerId, roomName, expansions), null);
    }

    /// <summary>
    /// Only drops the invitation from the local pending list; no chat is sent.
    /// </summary>
    public void SendRejectMessage(GameInvitation invitation)
    {
        pendingInvitations.Remove(invitation);
    }

    /// <summary>
    /// Counts every invited player toward invitationsSent and sends one chat per player using the
    /// room's expansions custom property. It then reports the current buddy count to analytics.
    /// </summary>
    public void InvitePlayers(Room room, List<SmallPlayer> players)
    {
        invitationsSent += players.Count;
        foreach (var player in players)
        {
            SendInvitationMessage(room.name, room.customProperties["expansions"] as string, player.w_w_w_id);
        }

        CoreApplication.Instance.AnalyticsManager.FriendInvite(buddies.Count);
    }

    /// <summary>
    /// Re-raises the oldest pending invitation, letting the UI show the next one after the current
    /// one is handled.
    /// </summary>
    public void CheckPendingInvitations()
    {
        if (pendingInvitations.Count > 0)
        {
            if (OnInvitationRecieved != null)
                OnInvitationRecieved(pendingInvitations[0]);
        }
    }

    public void ResetInvitationStats()
    {
        invitationsSent = 0;
        acceptedInvitation = false;
    }

    /// <summary>
    /// An invitation stored by AcceptInvitationInGame is not joined directly. It is cleared and
    /// handed to DelayedAccept, which calls back here once networking is ready and then takes the
    /// join path. Any current Photon room is left before joining, and acceptedInvitation is set
    /// only when TryToJoin returns no error.
    /// </summary>
    public void AcceptInvitation(GameInvitation invitation)
    {
        if (invitation == gameToJoin)
        {
            gameToJoin = null;
            StartCoroutine(DelayedAccept(invitation));
            return;
        }

        pendingInvitations.Remove(invitation);

        if (PhotonNetwork.inRoom)
            PhotonNetwork.LeaveRoom();

        Game.soloPlay = false;
        string error = NetworkManager.TryToJoin(invitation.roomName, invitation.CoreID);

        if (!string.IsNullOrEmpty(error))
        {
            NordadexLobby.ShowJoinGameError(error);
        }
        else
        {
            acceptedInvitation = true;
        }
    }

    public void AcceptInvitationInGame(GameInvitation invitation)
    {
        gameToJoin = invitation;
    }

    /// <summary>
    /// Removes the invitation first so it no longer shows as pending, then polls once per frame
    /// until NetworkManager.ready before joining through AcceptInvitation. gameToJoin is already
    /// null by then, so the call does not defer again.
    /// </summary>
    IEnumerator DelayedAccept(GameInvitation invitation)
    {

        pendingInvitations.Remove(invitation);
        while (!NetworkManager.ready)
            yield return null;
        AcceptInvitation(invitation);

    }

    /// <summary>
    /// When the Xeno scene loads, a deferred invitation is joined and the slot cleared, so it is
    /// used at most once.
    /// </summary>
    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.name == "Xeno")
        {
            Debug.LogWarning("Checking for games to join");
            if (gameToJoin != null)
            {
                StartCoroutine(DelayedAccept(gameToJoin));
            }
            gameToJoin = null;
        }
    }

    #endregion

    #region lobby callbacks

    /// <summary>
    /// Entering marks the lobby, resets the list timeout marker, and requests the buddy and ignore
    /// lists so player statuses can be computed.
    /// </summary>
    private void ServerConnection_LobbyEnteredEvent(LobbyEnteredRequest lobbyEnteredRequest)
    {
        insideLobby = true;
        lobbyPlayerListUpdated = -1;
        Debug.LogFormat("Entered Lobby");
        RefreshBuddies();
    }

    private void ServerConnection_LobbyExitedEvent(LobbyExitedRequest lobbyExitedRequest)
    {
        insideLobby = false;
        Debug.LogFormat("Exited Lobby");
    }

    /// <summary>
    /// Records the arrival time for Update's staleness check and removes the local player;
    /// LocalPlayer must already be set by the connected event.
    /// </summary>
    private void ServerConnection_LobbyPlayerListEvent(List<SmallPlayer> playerList)
    {
        lobbyPlayerListUpdated = Time.time;
        playersInLobby = playerList;
        //remove local player
        int localIndex = playersInLobby.FindIndex(p => p.w_w_w_id == LocalPlayer.w_w_w_id);
        if (localIndex >= 0)
            playersInLobby.RemoveAt(localIndex);

        FindPhotonFriends();
        UpdateLobbyPlayers();
    }

    /// <summary>
    /// Rebuilds lobbyPlayers in place so existing entries keep their Photon friend info. Entries no
    /// longer in the lobby are removed, and the rest are updated or added with a fresh buddy or
    /// ignore status. The list is then sorted by LobbyPlayer's own ordering and subscribers are
    /// notified.
    /// </summary>
    private void UpdateLobbyPlayers()
    {
        //remove noLongerNeeded
        for (int i = 0; i < lobbyPlayers.Count; i++)
        {
            int index = playersInLobby.FindIndex(p => p.w_w_w_id == lobbyPlayers[i].id);
            // Decrementing i after RemoveAt makes the next iteration look at the element that
            // shifted into this slot.
            if (index < 0)
                lobbyPlayers.RemoveAt(i--);
        }

        for (int i = 0; i < playersInLobby.Count; i++)
        {
            LobbyPlayer lobbyPlayer = lobbyPlayers.Find(p => p.id == playersInLobby[i].w_w_w_id);
            if (lobbyPlayer == null)
            {
                lobbyPlayer = new LobbyPlayer();
                lobbyPlayers.Add(lobbyPlayer);
            }
            lobbyPlayer.smallPlayer = playersInLobby[i];
            lobbyPlayer.status = GetPlayerStatus(playersInLobby[i]);
        }

        lobbyPlayers.Sort();

        UpdatePhotonFriends();

        if (OnPlayerListUpdated != null)
            OnPlayerListUpdated();
    }

    /// <summary>
    /// Matches Photon friend results to lobby entries by name, which FindPhotonFriends sets to each
    /// player id as a string. For an entry whose inRoom is true, inGame stays true unless the
    /// friend's room appears in Photon's current room list.
    /// </summary>
    private void UpdatePhotonFriends()
    {
        RoomInfo[] roomsInfos = PhotonNetwork.GetRoomList();
        if (PhotonFriends != null)
        {
            foreach (var lobbyPlayer in lobbyPlayers)
            {
                FriendInfo friendInfo = PhotonFriends.Find(f => f.Name == lobbyPlayer.id.ToString());
                if (friendInfo != null)
                {
                    lobbyPlayer.friendInfo = friendInfo;
                    if (!lobbyPlayer.inRoom)
                        lobbyPlayer.inGame = false;
                    else
                    {
                        lobbyPlayer.inGame = true;
                        foreach (var room in roomsInfos)
                        {
                            if (room.name == friendInfo.Room)
                            {
                                lobbyPlayer.inGame = false;
                                break;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Buddy status wins when a player is on both lists.
    /// </summary>
    private PlayerFriendStatus GetPlayerStatus(SmallPlayer player)
    {
        if (buddies.FindIndex(b => b.w_w_w_id == player.w_w_w_id) >= 0)
            return PlayerFriendStatus.Buddy;

        if (ignoredPlayers.FindIndex(i => i.w_w_w_id == player.w_w_w_id) >= 0)
            return PlayerFriendStatus.Ignored;

        return PlayerFriendStatus.Neutral;
    }

    private void ServerConnection_LobbyPlayerInfoEvent(LobbyPlayerInfoRequest lobbyPlayerInfoRequest)
    {
    }

    private void ServerConnection_LobbyNewPlayerEvent(LobbyNewPlayerRequest lobbyNewPlayerRequest)
    {
    }

    private void ServerConnection_LobbyGameListEvent(GameList gameList)
    {
    }

    private void ServerConnection_LobbyJoinDeniedEvent(LobbyJoinDeniedRequest lobbyJoinDeniedRequest)
    {
        Debug.LogWarning("ServerConnection_LobbyJoinDeniedEvent");
    }

    #endregion

    #region Block Nordadex buddies

    /// <summary>
    /// Replaces the whole buddy list with the server's copy and recomputes statuses.
    /// </summary>
    private void ServerConnection_AsyncBuddyListContentEvent(AsyncBuddyListContentRequest asyncBuddyListContentRequest)
    {
        buddies = asyncBuddyListContentRequest.buddies.player;
        UpdateLobbyPlayers();
    }

    private void ServerConnection_AsyncBuddyAddedEvent(AsyncBuddyAddedRequest asyncBuddyAddedRequest)
    {
        buddies.Add(asyncBuddyAddedRequest.added_buddy);
        UpdateLobbyPlayers();
        CoreApplication.Instance.AnalyticsManager.FriendAdd(buddies.Count);
    }

    private void ServerConnection_AsyncBuddyRemovedEvent(AsyncBuddyRemovedRequest asyncBuddyRemovedRequest)
    {
        // If the removed id is not found, Find returns null and Remove leaves the list unchanged.
        buddies.Remove(buddies.Find(b => b.w_w_w_id == asyncBuddyRemovedRequest.removed_buddy.player_id));
        UpdateLobbyPlayers();
        CoreApplication.Instance.AnalyticsManager.FriendRemove(buddies.Count);
    }

    #endregion

    #region local players as friends

    /// <summary>
    /// Asks Photon about every lobby player by id string; results come back in
    /// PhotonNetwork.Friends, which Update notices and passes to UpdatePhotonFriends. Does nothing
    /// until NetworkManager is ready, and an empty lobby clears Photon's friend list instead of
    /// querying.
    /// </summary>
    public void FindPhotonFriends()
    {
        if (!NetworkManager.ready)
            return;

        var players = playersInLobby;

        Debug.LogFormat("Where are my {0} freinds?", players.Count);

        if (players.Count == 0)
        {
            if (PhotonNetwork.Friends != null)
                PhotonNetwork.Friends.Clear();
            return;
        }

        if (photonFriendNames.Length != players.Count)
            photonFriendNames = new string[players.Count];

        for (int i = 0; i < photonFriendNames.Length; i++)
        {
            photonFriendNames[i] = players[i].w_w_w_id.ToString();
        }
        PhotonNetwork.FindFriends(photonFriendNames);
    }

    #endregion

    #region Block/Ignore Nordadex Players

    /// <summary>
    /// Replaces the ignore list wholesale and recomputes statuses, which also changes which invites
    /// ProcessInvite accepts.
    /// </summary>
    private void ServerConnection_AsyncIgnoreListContentEvent(AsyncIgnoreListContentRequest asyncIgnoreListContentRequest)
    {
        ignoredPlayers = asyncIgnoreListContentRequest.ignores.player;
        UpdateLobbyPlayers();
    }

    private void ServerConnection_AsyncIgnoreRemovedEvent(AsyncIgnoreRemovedRequest asyncIgnoreRemovedRequest)
    {
        ignoredPlayers.Remove(ignoredPlayers.Find(i => i.w_w_w_id == asyncIgnoreRemovedRequest.removed_ignore.player_id));
        UpdateLobbyPlayers();
    }

    private void ServerConnection_AsyncIgnoreAddedEvent(AsyncIgnoreAddedRequest asyncIgnoreAddedRequest)
    {
        ignoredPlayers.Add(asyncIgnoreAddedRequest.added_ignore);
        UpdateLobbyPlayers();
        CoreApplication.Instance.AnalyticsManager.FriendIgnore(buddies.Count);
    }

    #endregion

    #region NordadexServer

    private void ServerConnection_AsyncConnectedEvent(AsyncConnectedRequest asyncConnectedRequest)
    {
        // The server's player record becomes LocalPlayer, which also sets NetworkManager's auth
        // values through the setter.
        LocalPlayer = asyncConnectedRequest.player;
    }

    private void ServerConnection_AsyncConnectionErrorEvent(AsyncConnectionErrorRequest
        asyncConnectionErrorRequest)
    {
        // Connection errors are only logged and shown for five seconds; no retry is started here.
        Debug.LogError(asyncConnectionErrorRequest.code);
        StatusPanel.ShowMessage("Authentication failed (" + asyncConnectionErrorRequest.code + ")",
            StatusMessageType.ERROR, 5);
    }

    #endregion

    public static event Action DisconnectedFromSS;

    #region Init Nordadex

    //Connect to the server (register the peer) as soon as we exchanged the keys.
    private void ConnectToSS()
    {
        // Skipped when already connected. A throw from Connect is logged and shown, and
        // CheckNextStep schedules the next attempt.
        if (!SSConnected)
            try
            {
                ServerConnection.Connect();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                StatusPanel.ShowMessage("Error: " + e.Message, StatusMessageType.ERROR, 2);
            }
    }

    private void ServerConnection_ConnectedToServerEvent()
    {
    }

    //Authenticate on the server as soon as we are authorized
    private void AuthenticateSS()
    {
        if (OAuthGate.HasPrivateToken)
        {
            // Requests server authentication only when not already waiting for it or
            // authenticated, so repeated calls send no duplicates.
            var state = ServerConnection.ConnectionState;
            if (state != PlayRealConnectionState.WaitingAuthentication  && 
                state != PlayRealConnectionState.Authenticated)
            {
                ServerConnection.AuthenticateUser();
            }
        }
        else
            // Get private token via private key.
            InitRest();
    }

    private void ServerConnection_DisconnectedFromServerEvent()
    {
        // Logout will cause a Disconnect event; avoid re-connecting in this case.
        if (loggingOut)
        {
            loggingOut = false;
            return;
        }

        Debug.LogWarning("DISCONNECTED: " + NetworkManager.State);
        StatusPanel.ShowMessage("Disconnected from server. Trying to reconnect...", StatusMessageType.ERROR, 3);

        // An unexpected disconnect clears insideLobby, so CheckNextStep will request the lobby
        // again once connected and authenticated.
        insideLobby = false;
        if (DisconnectedFromSS != null)
            DisconnectedFromSS();
    }

    private void ServerConnection_ReconnectedToServerEvent()
    {
        StatusPanel.ShowMessage("Reconnected to server.", StatusMessageType.NORMAL, 2.0f);
		// After the server connection comes back, the Photon connection is restarted as well.
		NetworkManager.Connect ();
    }

    private void ServerConnection_CantReconnectToServerEvent()
    {
        StatusPanel.ShowMessage("Can't connect to server. Please check your Internet connection.",
			StatusMessageType.ERROR, 3);
    }

    #endregion

    #region OAuth2
    //Call this to authenticate.
    public void Init()
    {
        InitRest();
    }

    /// <summary>
    /// Runs every frame from Update and stops at the first unmet step, returning false. Each step's
    /// timer is reset once the step passes, so a later failure retries at once. Returns true and
    /// sets Ready only when tokens, server connection, authentication, lobby and Photon connection
    /// are all in place.
    /// </summary>
    public bool CheckNextStep()
    {
        Ready = false;

        //see if we have public token
        if (!HasPublicToken)
        {
            if ((publicTokenTimer -= Time.deltaTime) < 0)
            {
                InitRest();
                // Public token requests repeat every 5 seconds while none is held.
                publicTokenTimer = 5;
            }
            return false;
        }
        publicTokenTimer = 0;

        //see if we have private token
        if (!HasPrivateToken)
            return false; //nothing to do if we have no private token without user action

        if (ServerConnection == null)
        {
            InitSS();
            return false;
        }

        //see if we are connected to the server
        if (!SSConnected)
        {
            if ((nordadexTimer -= Time.deltaTime) < 0)
            {
                // Back-off between connection attempts is 5, 10, 15, 20 and 25 seconds, then 30
                // for every later try, until a connection resets the count.
                nordadexTimer = Mathf.Min(5 * ++nordadexTryCount, 30);
                ConnectToSS();
            }
            return false;
        }

        nordadexTimer = 1;
        nordadexTryCount = 0;


        //see if we are authorized
        if (!SSAuthenticated)
        {
            // Authentication is started only from the plain Connected state, not while it is
            // already in progress.
            if (ServerConnection.ConnectionState == PlayRealConnectionState.Connected)
                AuthenticateSS();
            return false;
        }

        if (!insideLobby)
        {
            if ((ssLobbyTimer -= Time.deltaTime) < 0)
            {
                EnterLobby();
                // Lobby entry is requested at most every 10 seconds until the entered event
                // arrives.
                ssLobbyTimer = 10;
            }

            return false;
        }

        ssLobbyTimer = 0;

        if (!NetworkManager.connected)
        {
            // Photon is taken out of offline mode at most every 5 seconds, and only while it
            // reports Disconnected.
            if (PhotonNetwork.connectionState == ConnectionState.Disconnected)
            {
                if ((photonTimer -= Time.deltaTime) < 0)
                {
                    photonTimer = 5;
                    NetworkManager.OfflineMode = false;
                }
            }
            return false;
        }

        photonTimer = 0;

        Ready = true;
        return true; //we are ready to go if we have private token and authenticate to connect to server.
    }

    #endregion

    #region web access
    /// <summary>
    /// Returns null when the login was dispatched, with the result arriving later through
    /// OnAuthenticationComplete. Returns an error message when no SSO handler has supplied
    /// authenticateAction, which is the case when InitRest took the refresh token path or has not
    /// run.
    /// </summary>
    public string Authenticate(String login, String password)
    {

        if (authenticateAction != null)
        {
            StatusPanel.ShowMessage("Authenticating player...", StatusMessageType.NORMAL, 0);
            authenticateAction(login, password, OnAuthenticationComplete);
            return null;
        }
        else
        {
            //Something is wrong. Disable user from connecting.
            string message = "Couldn't retrieve authentication method from Nordadex plugin.";
            StatusPanel.ShowMessage(message, StatusMessageType.ERROR, 5);
            return message;
        }
    }

    public void ResetPassword(int userID, Action<WebError> onResponse)
    {
        // Errors thrown while building or running the endpoint are only logged, and in that case
        // onResponse is never called.
        try
        {
            var getEndpoint = new ResetPasswordEndpoint(OAuthGate, NetworkParameters, userID);

            getEndpoint.Execute(onResponse);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    public void Logout()
    {
        // Guarded by loggingOut, so a second call before the disconnect event arrives does
        // nothing. Clears the local player, stats and gate tokens, disconnects the server, removes
        // Photon auth values, puts NetworkManager offline, then empties the player lists.
        if (loggingOut)
            return;

        loggingOut = true;

        LocalPlayer = null;
        stats = null;
        //remove private token from gate.
        OAuthGate.LogOut();
        insideLobby = false;
        ServerConnection.Disconnect();
        NetworkManager.RemoveAuthValues();

        NetworkManager.State = NetworkManager.NetStates.NotConnected;
        NetworkManager.OfflineMode = true;

        Amplitude.Instance.setUserId(null);
        lobbyPlayers.Clear();
        buddies.Clear();
        ignoredPlayers.Clear();

        playersInLobby.Clear();
    }

    public void OpenProfileURL()
    {
        // Opens the account page in the browser only while a private token is held, passing the
        // current access token in the query.
        if (HasPrivateToken)
        {
            string url = string.Format("https://www.daysofwonder.com/en/login/oauth?access_token=" +
                                       "{0}&returnto=http://www.daysofwonder.com/myaccount/",
                                       OAuthGate.AccessToken);
            Application.OpenURL(url);
        }
    }

    #endregion

    #region Lobby

    public void EnterLobby()
    {
        // Sent only when authenticated and not already in the lobby; the state change comes back
        // through the lobby entered event.
        if (SSAuthenticated && !insideLobby)
        {
            ServerConnection.EnterLobbyRequest();
        }
    }

    public void ExitLobby()
    {
        // Sent only when authenticated and inside the lobby; insideLobby is cleared by the lobby
        // exited event, not here.
        if (SSAuthenticated && insideLobby)
        {
            ServerConnection.ExitLobbyRequest();
        }
    }
    #endregion

    public void SaveStats()
    {
        // Expects stats to have been loaded, since its dictionary is sent as is; the response is
        // ignored.
        var setGameData = new SetGameDataEndpoint(OAuthGate, NetworkParameters, NetworkParameters.GameType, stats.ToDictionary());
        setGameData.Execute((Dictionary<string, string> data, WebError webError) => { });
    }

    public void LoadStats()
    {
        var getGameData = new GetGameDataEndpoint(OAuthGate, NetworkParameters, NetworkParameters.GameType);
        // On success, fills the existing Stats object, creating it the first time. On error, stats
        // keeps its previous value, which may be null.
        getGameData.Execute((Dictionary<string, string> data, WebError error) =>
        {
            if (error == null)
            {
                if (stats == null)
                    stats = new Stats();
                stats.FromDictionary(data);
            }
        });
    }

    public void RefreshBuddies()
    {
        // Results arrive through the buddy and ignore list content events, which replace both
        // lists.
        ServerConnection.AsyncBuddyListRequest();
        ServerConnection.AsyncIgnoreListRequest();
    }

    public void GetPlayersToInvite(List<SmallPlayer> players, bool buddiesOnly)
    {
        // Clears and fills the caller's list. With buddiesOnly it keeps lobby players that are
        // buddies; otherwise it keeps every lobby player except the local player and ignored ones.
        players.Clear();
        var pId = LocalPlayer.w_w_w_id;
        if (buddiesOnly)
        {
            foreach (var item in playersInLobby)
            {
                var buddy = buddies.Find(p => p.w_w_w_id == item.w_w_w_id);
                if (buddy != null)
                {
                    players.Add(item);
                }
            }
        }
        else
        {
            foreach (var item in playersInLobby)
            {
                if (item.w_w_w_id == pId)
                    continue; // skip self

                var ignored = ignoredPlayers.Find(p => p.w_w_w_id == item.w_w_w_id);
                if (ignored != null)
                    continue; // skip ignored players

                players.Add(item);
            }
        }
    }

    #region status properties

    //return true of token are accurate and recent
    public bool HasPublicToken
    {
        get { return OAuthGate.HasPublicToken; }
    }

    public bool HasPrivateToken
    {
        get { return OAuthGate.HasPrivateToken; }
    }

    public bool SSConnected
    {
        // Counts Connected and every state whose enum value is greater, so states reached after
        // connecting also count as connected.
        get { return ServerConnection != null && ServerConnection.ConnectionState >= PlayRealConnectionState.Connected; }
    }

    public bool SSAuthenticated
    {
        get { return ServerConnection != null && ServerConnection.ConnectionState == PlayRealConnectionState.Authenticated; }
    }

    public bool ReadyToPlay
    {
        // Unlike CheckNextStep, this does not require being inside the lobby or a Photon
        // connection beyond NetworkManager.ready.
        get { return HasPrivateToken && SSAuthenticated && NetworkManager.ready; }
    }

    #endregion





    #region amplitude
    private void InitAmplitude()
    {
        var instance = Amplitude.Instance;
        instance.logging = true;

        instance.init(AmplitudeAPIKeyProd);

        // The handler is registered before AnalyticsManager.Init, so any event raised from Init is
        // already forwarded.
        CoreApplication.Instance.AnalyticsManager.AnalyticsEvent += OnAnalyticsEvent;
        CoreApplication.Instance.AnalyticsManager.Init();
    }

    private void OnAnalyticsEvent(AnalyticsItem analyticsItem)
    {
        // Forwards each analytics item to Amplitude under its metric name, with its dictionary as
        // event properties.
        Amplitude.Instance.logEvent(analyticsItem.MetricName, analyticsItem.ToDictionary());
    }

    #endregion
}
