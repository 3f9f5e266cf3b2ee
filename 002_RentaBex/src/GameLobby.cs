/*
 * Runs the pre-game lobby over Photon. Every physics step it mirrors four player slots into their
 * panels and updates the start button: the master client can start once Game.PlayersReady holds,
 * and other clients toggle their own ready flag. It also shows the active expansions as cover
 * icons, plays a sound on new chat messages, forwards slot toggles and invites, and goes back when
 * the room is left. Quitting sets exitting so the panels stop updating while the room is being
 * left.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xenoshyft;

public class GameLobby : Menu
{
	public List<LobbyPlayerPanel> playerPanels = new List<LobbyPlayerPanel>();
	public Text startButtonText;
	public Button startButton;
	public ChatPanel chatPanel;
	public AudioClip chatSound;
	public RectTransform expansionsContainer;

	public Image expIconPrefab;

	public InvitePanel invitePanel;

	List<Expansion> expansions;

	List<Image> expImgs = new List<Image>();

	protected override void Awake()
	{
		base.Awake();
		chatPanel.OnNewMessage += (cp, cm) => { SoundManager.Play(chatSound); };
		// Records whether chat editing ended by cancelling, so the Escape that cancelled the input
		// does not also leave the lobby in Update.
		chatPanel.chatInput.onEndEdit.AddListener((s) =>
		{
			endedChatInput = true;
			wasCancelled = chatPanel.chatInput.wasCanceled;
		});
		
		foreach(LobbyPlayerPanel panel in playerPanels)
		{
			panel.Toggled += ToggleSlot;
			panel.OnInviteClick += OpenInvitePanel;
		}

		invitePanel.OnInviteClick = InvitePlayers;
	}

	private void OnEnable()
	{
		expansions = Game.instance.Expansions;

		UpdateExpansions();
		// Cleared on each enable so slot updates resume after an earlier quit.
		exitting = false;

		// Subscribed only while enabled; OnDisable removes the handler so a hidden lobby does not
		// react to leaving a room.
		NetworkManager.LeftRoom += OnLeftRoom;
	}

	private void OnDisable()
	{
		NetworkManager.LeftRoom -= OnLeftRoom;
	}

	void OnLeftRoom()
	{
		OnBackButton();
	}

	bool exitting;
	public override void OnButtonClick(string buttonName)
	{
		if (buttonName == "QuitGame")
		{
			exitting = true;
			PhotonNetwork.LeaveRoom();
		}
		else if (buttonName == "StartGame")
		{
			if (PhotonNetwork.isMasterClient)
			{
				if (!Game.PlayersReady)
					return;

				Debug.Log("Initializing...");
				StatusPanel.ShowMessage("Initializing...", StatusMessageType.NORMAL, 0);
				startButton.interactable = false;
				Game.StartGame();
			}
			else
			{
				Xenoshyft.Player.Ready = !Xenoshyft.Player.Ready;
			}
		}
		else
		{
			base.OnButtonClick(buttonName);
		}
	}

	private void FixedUpdate()
	{
		if (exitting)
			return;

		if (!Xenoshyft.Player.localPlayer)
			return;

		// Expects at least four panels, in the same order as Game.instance.players; a closed slot
		// clears its panel's player.
		for (int i = 0; i < 4; i++)
		{
			if (!Game.IsSlotClosed(i))
			{
				playerPanels[i].open = true;
				playerPanels[i].player = Game.instance.players[i];
			}
			else
			{
				playerPanels[i].open = false;
				playerPanels[i].player = null;
			}
		}

		if (!PhotonNetwork.isMasterClient)
		{
			startButton.interactable = true;
			if (!Xenoshyft.Player.localPlayer.ready)
			{
				startButtonText.text = "READY";
			}
			else
			{
				startButtonText.text = "CANCEL";
			}
		}
		else
		{
			startButtonText.text = "START GAME";
			if (Game.PlayersReady)
			{
				startButton.interactable = true;
			}
			else
			{
				startButton.interactable = false;
			}
		}
	}

	bool endedChatInput;
	protected override void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// An Escape that just cancelled chat input is consumed here and clears the flag,
			// instead of triggering the back action.
			if (!wasCancelled)
				OnBackButton();
			else
				wasCancelled = false;
		}
		endedChatInput = false;
	}
	bool wasCancelled;



	public void ToggleSlot(LobbyPlayerPanel p)
	{
		// The panel's position in playerPanels is the slot index passed to the game.
		Game.ToggleSlot(playerPanels.IndexOf(p));
	}

	void UpdateExpansions()
	{
		expansions = Game.instance.Expansions;

		// Destroys the previous icons before rebuilding, so repeated enables do not duplicate
		// them; expansions with id NONE get no icon.
		while (expImgs.Count > 0)
		{
			Destroy(expImgs[0].gameObject);
			expImgs.RemoveAt(0);
		}

		foreach (Expansion e in expansions)
		{
			if (e.id == ExpansionID.NONE)
				continue;

			Image icon = Instantiate<Image>(expIconPrefab);
			icon.sprite = e.coverArt;
			icon.transform.SetParent(expansionsContainer);
			icon.transform.localPosition = Vector3.zero;
			icon.transform.localScale = Vector3.one;
			expImgs.Add(icon);
		}
	}

	void OpenInvitePanel()
	{
		invitePanel.Show();
	}

	public void InvitePlayers(List<com.zenmerix.@async.SmallPlayer> players)
	{
		invitePanel.Hide();

	
		NordadexManager.instance.InvitePlayers(PhotonNetwork.room, players);
	}

}
