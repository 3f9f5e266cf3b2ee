/*
 * Builds the multiplayer lobby screen: a pooled list of open game rooms taken from Photon, a
 * pooled list of lobby players with buddy, ignore and remove buttons, and lobby chat. OnEnable
 * attaches handlers to the manager's player-list event, the server connection and the app's
 * disconnect event, and OnDisable detaches the same set, so the two must be edited together.
 * RefreshView rebuilds the room list on enable, every five seconds from FixedUpdate, and after a
 * failed join. Joining goes through the selected panel's room, whose core expansion is parsed from
 * a room property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.zenmerix.async;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.UI;
using RentaBex.PlayReal.Plugin.Network;

public class NordadexLobby : Menu
{
    public GamePanel gamePanelTemplate;
    public PlayerEntry playerEntryTemplate;

    public Button joinGameButton;
    public ChatPanel chatPanel;

    /// <summary>
    /// Last fetched room list; RefreshView with refreshFromNet false reuses it instead of asking
    /// Photon again.
    /// </summary>
    private RoomInfo[] availableGames;
    /// <summary>
    /// Pool of room panels reused by index; panels past the current room count are hidden rather
    /// than destroyed.
    /// </summary>
    List<GamePanel> gamePanels = new List<GamePanel>();

	GamePanel selectedPanel;
	List<PlayerEntry> playerEntries = new List<PlayerEntry>();
	float updateTimer;
	/// <summary>
	/// Set while a one-off rebuild is pending in RefreshView's error handler, so failures in the
	/// same pass queue at most one rebuild.
	/// </summary>
	bool retryQueued;
	/// <summary>
	/// Kept so CanAcceptInvitations can refuse invitations while the create dialog still exists.
	/// </summary>
	DialogBox createGameDialog = null;
	DialogBox dialogBox = null;
    /// <summary>
    /// Captured in OnEnable so OnDisable detaches its handlers from the same connection it attached
    /// them to.
    /// </summary>
    ServerConnection ServerConnection;

    [Serializable]
    public class PlayerEntry : UITemplateBase
    {
        public Text playerName;
        public Button btBuddy;
        public Button btIgnore;
        public Button btRemove;
        public Action<LobbyPlayer> onRemove;
        public Action<LobbyPlayer> onBuddy;
        public Action<LobbyPlayer> onIgnore;
        LobbyPlayer lobbyPlayer;

        /// <summary>
        /// Clones the template's root under the same parent and rebuilds each control reference
        /// through FindComponent on the clone. Button listeners are attached here once, and each
        /// clone stays in the lobby's pool.
        /// </summary>
        public static PlayerEntry Copy(PlayerEntry template)
        {
            var gameObject = Instantiate(template.root, template.root.transform.parent);
            gameObject.SetActive(true);
            PlayerEntry entry = new PlayerEntry();
            entry.root = gameObject;
            entry.playerName = entry.FindComponent<Text>(template, template.playerName);
            entry.btBuddy = entry.FindComponent<Button>(template, template.btBuddy);
            entry.btIgnore = entry.FindComponent<Button>(template, template.btIgnore);
            entry.btRemove = entry.FindComponent<Button>(template, template.btRemove);
            entry.InitButtons();
            return entry;
        }

        private void InitButtons()
        {
            btBuddy.onClick.AddListener(OnBuddy);
            btIgnore.onClick.AddListener(OnIgnore);
            btRemove.onClick.AddListener(OnRemove);
        }

        /// <summary>
        /// The three click handlers do nothing until a player has been assigned and a callback set,
        /// so clicks on a fresh clone are ignored.
        /// </summary>
        private void OnBuddy()
        {
            if (lobbyPlayer != null && onBuddy != null)
                onBuddy(lobbyPlayer);
        }

        private void OnIgnore()
        {
            if (lobbyPlayer != null && onIgnore != null)
                onIgnore(lobbyPlayer);
        }

        private void OnRemove()
        {
            if (lobbyPlayer != null && onRemove != null)
                onRemove(lobbyPlayer);
        }

        /// <summary>
        /// The remove button takes the buddy button's sprite, so it shows the state that clicking
        /// it undoes.
        /// </summary>
        public void SetBuddy()
        {
            btBuddy.gameObject.SetActive(false);
            btIgnore.gameObject.SetActive(false);
            btRemove.gameObject.SetActive(true);
            (btRemove.targetGraphic as Image).sprite = (btBuddy.targetGraphic as Image).sprite;
        }

        public void SetIgnored()
        {
            btBuddy.gameObject.SetActive(false);
            btIgnore.gameObject.SetActive(false);
            btRemove.gameObject.SetActive(true);
            (btRemove.targetGraphic as Image).sprite = (btIgnore.targetGraphic as Image).sprite;
        }

        public void SetNeutral()
        {
            btBuddy.gameObject.SetActive(true);
            btIgnore.gameObject.SetActive(true);
            btRemove.gameObject.SetActive(false);
        }


        /// <summary>
        /// Write-only; it keeps the player for the click callbacks, picks the button layout from
        /// its status (anything other than Buddy or Ignored is neutral), and reactivates a root
        /// hidden when the list shrank.
        /// </summary>
        public LobbyPlayer LobbyPlayer
        {
            set
            {
                lobbyPlayer = value;
				playerName.text = value.name;
                switch (value.status)
                {
                    case PlayerFriendStatus.Buddy:
                        SetBuddy();
                        break;
                    case PlayerFriendStatus.Ignored:
                        SetIgnored();
                        break;
                    default:
                         SetNeutral();
                         break;
                }
                root.SetActive(true);
            }
        }
    }

    void Start()
	{
		// Templates are hidden so only their clones show in the lists.
		gamePanelTemplate.gameObject.SetActive(false);
		playerEntryTemplate.root.SetActive(false);
	}

	void OnDestroy()
	{
	}

	protected void OnEnable()
	{
		NordadexManager.instance.OnPlayerListUpdated += Instance_OnPlayerListUpdated;
		if (NetworkManager.OfflineMode) {
			NetworkManager.OfflineMode = false;
		}
		RefreshView ();
		UpdatePlayerList ();
		NordadexManager.instance.ResetInvitationStats ();

        // Every handler attached below has a matching removal in OnDisable; adding one here
        // without removing it there leaves the closed lobby still receiving events.
        ServerConnection = NordadexManager.instance.ServerConnection;
        ServerConnection.LobbyEnteredEvent += ServerConnection_LobbyEnteredEvent;
        ServerConnection.LobbyExitedEvent += ServerConnection_LobbyExitedEvent;
        ServerConnection.LobbyJoinDeniedEvent += ServerConnection_LobbyJoinDeniedEvent;
        ServerConnection.LobbyGameCreatedEvent += ServerConnection_LobbyGameCreatedEvent;
        ServerConnection.LobbyGameListEvent += ServerConnection_LobbyGameListEvent;
        ServerConnection.LobbyNewPlayerEvent += ServerConnection_LobbyNewPlayerEvent;
        ServerConnection.LobbyPlayerInfoEvent += ServerConnection_LobbyPlayerInfoEvent;
        ServerConnection.LobbyPlayerLeftGameEvent += ServerConnection_LobbyPlayerLeftGameEvent;
        ServerConnection.ClientChatEvent += ServerConnection_ClientChatEvent;
        ServerConnection.ClientChatHistoryEvent += ServerConnection_ClientChatHistoryEvent;
        // The history request goes out only after the history handler is attached, so a reply
        // finds it subscribed.
        ServerConnection.GetChatHistoryRequest();

        AppController.instance.Disconnected += OnDisconnectedFrom;
    }

    protected void OnDisable()
    {
        NordadexManager.instance.OnPlayerListUpdated -= Instance_OnPlayerListUpdated;

        ServerConnection.LobbyEnteredEvent -= ServerConnection_LobbyEnteredEvent;
        ServerConnection.LobbyExitedEvent -= ServerConnection_LobbyExitedEvent;
        ServerConnection.LobbyJoinDeniedEvent -= ServerConnection_LobbyJoinDeniedEvent;
        ServerConnection.LobbyGameCreatedEvent -= ServerConnection_LobbyGameCreatedEvent;
        ServerConnection.LobbyGameListEvent -= ServerConnection_LobbyGameListEvent;
        ServerConnection.LobbyNewPlayerEvent -= ServerConnection_LobbyNewPlayerEvent;
        ServerConnection.LobbyPlayerInfoEvent -= ServerConnection_LobbyPlayerInfoEvent;
        ServerConnection.LobbyPlayerLeftGameEvent -= ServerConnection_LobbyPlayerLeftGameEvent;
        ServerConnection.ClientChatEvent -= ServerConnection_ClientChatEvent;
        ServerConnection.ClientChatHistoryEvent -= ServerConnection_ClientChatHistoryEvent;

        AppController.instance.Disconnected -= OnDisconnectedFrom;
    }

    /// <summary>
    /// Leaves the lobby, then shows a disconnect dialog only if the earlier one no longer exists,
    /// so repeated disconnects don't stack dialogs.
    /// </summary>
    private void OnDisconnectedFrom(ServerType connection)
    {
        OnBackButton();
        if (!dialogBox)
            dialogBox = DialogBox.ShowDialog(new string[] { "OK" }, "Disconnected", null, Color.red, "Disconnected from server.");
    }

    /// <summary>
    /// Inside FixedUpdate Unity's Time.deltaTime gives the fixed step, so this counts simulated
    /// seconds; once the sum passes 5 it resets and the room list is rebuilt.
    /// </summary>
    void FixedUpdate()
	{
		if ((updateTimer += Time.deltaTime) > 5f)
		{
			updateTimer = 0f;
			RefreshView ();
		}
	}
	
	void Instance_OnPlayerListUpdated()
	{
		Debug.Log("!!UpdatePlayerList!!");
		UpdatePlayerList ();
	}

	/// <summary>
	/// Selection is kept by room name across the rebuild: if "Arena" was selected and is still
	/// open, its new panel is selected again and the join button re-enabled; otherwise the button
	/// stays disabled. Closed rooms are skipped, so panel indexes follow only open rooms.
	/// </summary>
	public void RefreshView(bool refreshFromNet = true)
	{
		string selRoomName = string.Empty;
		if (selectedPanel != null)
		{
			selRoomName = selectedPanel.roomInfo.name;
			selectedPanel.selected = false;
		}
		selectedPanel = null;
		joinGameButton.interactable = false;

        StatusPanel.ShowMessage("Refreshing Games List...", StatusMessageType.NORMAL, 1f);

        if (refreshFromNet)
            availableGames = PhotonNetwork.GetRoomList();

        int count = 0;
        for (int i = 0; i < availableGames.Length; i++)
        {
            RoomInfo room = availableGames[i];
            if (!room.open)
                continue;

            // A panel is made only when the pool runs short; its click listener captures that
            // panel and is added once, so reused panels keep their handler.
            if (count >= gamePanels.Count)
            {
                var newPanel = Instantiate(gamePanelTemplate, gamePanelTemplate.transform.parent);
                gamePanels.Add(newPanel);
                var button = newPanel.GetComponent<Button>();
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(() => SelectPanel(newPanel));
            }
            var panelObject = gamePanels[count];
            panelObject.gameObject.SetActive(true);

            try
            {
                panelObject.roomInfo = room;
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
                // When assigning the room fails, the whole list is rebuilt once, one delayed action
                // later, instead of leaving this panel half-filled; a retry that fails again queues
                // nothing more and waits for the periodic refresh.
                if (!retryQueued)
                {
                    retryQueued = true;
                    AppController.QueueDelayedAction(() => { RefreshView(); retryQueued = false; }, 1);
                }
            }

            if (selRoomName == room.name)
                SelectPanel(panelObject);

            count++;
        }


		for (int i = count; i < gamePanels.Count;i++)
		{
			gamePanels[i].gameObject.SetActive(false);
		}

		// This total is the length of the whole fetched list, closed rooms included.
		StatusPanel.ShowMessage("Total available Games found: " + availableGames.Length, StatusMessageType.NORMAL, 1f);
    }

	/// <summary>
	/// Clears the flag on any earlier panel so only one panel shows as selected.
	/// </summary>
	void SelectPanel(GamePanel gp)
	{
		if (selectedPanel)
		{
			selectedPanel.selected = false;	
		}
		selectedPanel = gp;
		selectedPanel.selected = true;
        if (selectedPanel)
        {
            joinGameButton.interactable = true;
        }
	}

	public static void ShowJoinGameError(string error)
	{
		// The dialog's callback only dismisses the dialog.
		DialogBox.ShowDialog(new string[]{"OK"}, "CAN'T JOIN GAME", (d, b) => { d.Dismiss(); }, Color.red, error);
	}

	public override void OnButtonClick(string buttonName)
	{
		if (buttonName == "JoinGame")
		{
			if (!selectedPanel)
				return;
			// Disabled so the join can't be sent twice; it becomes usable again through
			// OnPhotonJoinRoomFailed or a new selection.
			joinGameButton.interactable = false;
			Game.soloPlay = false;
			var coreExpansion = CoreExpansion(selectedPanel.roomInfo);
            string error = NetworkManager.TryToJoin(selectedPanel.roomInfo.name, coreExpansion);
			// A non-empty string means the join was refused at once, so the selection is dropped
			// and the user must pick a room again.
			if (!string.IsNullOrEmpty(error))
			{
				ShowJoinGameError(error);
			    selectedPanel.selected = false;
			    selectedPanel = null;
			}
		}
		else if (buttonName == "CreateGame")
		{
            StatusPanel.ShowMessage("Creating game...", StatusMessageType.NORMAL, 0.5f);
			CreateGame();
		}
		else
			base.OnButtonClick(buttonName);
	}

	/// <summary>
	/// Sets the solo flag before the dialog opens and hides the lobby menu while the dialog is
	/// shown.
	/// </summary>
	void CreateGame(bool soloMode = false)
	{
		Game.soloPlay = soloMode;
		createGameDialog = CreateGameDialog.ShowDialog(soloMode);
		MenuController.HideActiveMenu();
	}

    // Chat
    void ServerConnection_ClientChatEvent(ClientChatRequest clientChatRequest)
    {
        // Invite and reject messages travel as chat but are kept out of the chat view.
        if (NordadexManager.IsInviteMessage(clientChatRequest.text) || NordadexManager.IsRejectMessage(clientChatRequest.text))
            return;

        // Messages whose sender id equals the local player's id are labelled "YOU".
        string from = NordadexManager.instance.LocalPlayer.w_w_w_id == clientChatRequest.sender.w_w_w_id ? "YOU" : clientChatRequest.sender.name;
        Chat.ReceiveLobbyChat(clientChatRequest.text, from);
    }

    void ServerConnection_ClientChatHistoryEvent(ClientChatHistoryRequest clientChatHistoryRequest)
    {
        // History entries get the same filter and "YOU" labelling as live messages, in the order
        // the request lists them.
        foreach (var entry in clientChatHistoryRequest.entry)
        {
            string from = NordadexManager.instance.LocalPlayer.w_w_w_id == entry.player_id ? "YOU" : entry.from;
            if (NordadexManager.IsInviteMessage(entry.text) || NordadexManager.IsRejectMessage(entry.text))
                continue;
            Chat.ReceiveLobbyChat(entry.text, from);
        }
    }

    public void Chat_OnEndEdit(string message)
    {
        // Whitespace-only input trims to empty and is not sent.
        message = message.Trim();
        if (String.IsNullOrEmpty(message))
            return;
        ServerConnection.MultiCastChatRequest(message);
    }

    // Lobby events
    void ServerConnection_LobbyEnteredEvent(LobbyEnteredRequest lobbyEnteredRequest)
    {
        Debug.LogWarning("Entered Lobby!");
    }

    private void ServerConnection_LobbyExitedEvent(LobbyExitedRequest lobbyExitedRequest)
    {
        Debug.LogFormat("Exited Lobby");
    }

    /// <summary>
    /// Pairs lobby players with pooled entries by index, creating entries only when the pool is
    /// short. The callbacks are set once per entry and act on whichever player the entry holds at
    /// click time.
    /// </summary>
    void UpdatePlayerList()
    {
        var list = NordadexManager.instance.lobbyPlayers;
        for (int i = 0; i < list.Count; i++)
        {
            if (i >= playerEntries.Count)
            {
                var entry = PlayerEntry.Copy(playerEntryTemplate);
                entry.onBuddy = p =>
                {
                    ServerConnection.AddBuddy(p.id);
                };
                entry.onIgnore = p =>
                {
                    ServerConnection.AddToIgnore(p.id);
                };
                // Remove chooses the server call from the player's status, undoing a buddy or an
                // ignore; a neutral player sends nothing.
                entry.onRemove = p =>
                {
                    switch (p.status)
                    {
                        case PlayerFriendStatus.Buddy:
                            ServerConnection.RemoveBuddy(p.id);
                            break;
                        case PlayerFriendStatus.Ignored:
                            ServerConnection.RemoveFromIgnore(p.id);
                            break;
                        default:
                            break;
                    }
                };
				playerEntries.Add (entry);
            }
            playerEntries[i].LobbyPlayer = list[i];
        }
		// Entries past the player count are hidden; the LobbyPlayer setter shows them again when
		// reused.
		for (int i = list.Count; i < playerEntries.Count; i++) {
			playerEntries [i].root.SetActive (false);
		}
    }

    private void ServerConnection_LobbyPlayerLeftGameEvent(LobbyPlayerLeftGameRequest lobbyPlayerLeftGameRequest)
    {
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

    private void ServerConnection_LobbyGameCreatedEvent(LobbyGameCreatedRequest lobbyGameCreatedRequest)
    {
    }

    private void ServerConnection_LobbyJoinDeniedEvent(LobbyJoinDeniedRequest lobbyJoinDeniedRequest)
    {
    }

    /// <summary>
    /// Photon calls this by name when joining a room fails; it re-enables the join button disabled
    /// in OnButtonClick and rebuilds the list.
    /// </summary>
    void OnPhotonJoinRoomFailed(object[] codeAndMsg)
    {
        Debug.Log("Can't join Room.");
		joinGameButton.interactable = true;

        StatusPanel.ShowMessage("Cannot join Game, please try again.", StatusMessageType.ERROR, 1.0f);

		RefreshView();
	}

	public override bool CanAcceptInvitations
	{
		get
		{
			// Invitations are refused while the create-game dialog exists, on top of the base
			// menu's rule.
			return base.CanAcceptInvitations && !createGameDialog;
		}
	}

	/// <summary>
	/// Reads the room's "expansions" property as a comma-separated list of numbers and returns the
	/// first as the core expansion: "3,7,9" gives 3, and "5", with no comma, gives 5.
	/// </summary>
	ExpansionID CoreExpansion(RoomInfo room)
	{
        var exps = room.customProperties["expansions"] as string;
		var i = exps.IndexOf(',');
		var coreStr = i > 0 ? exps.Substring(0, i) : exps;
		return (ExpansionID)int.Parse(coreStr);
	}

}
