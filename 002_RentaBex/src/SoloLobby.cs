/*
 * Solo lobby: each physics step fills the open player slots with the game's divisions in order,
 * and clicking a slot toggles it open or closed. On enable, expansion cover icons are rebuilt.
 * StartGame, on the master client only, randomizes a division for each open slot without one and
 * then starts the game; QuitGame leaves the Photon room and goes back.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Xenoshyft;

public class SoloLobby : Menu {
	public RectTransform expansionsContainer;
	
	List<Expansion> expansions;
	
	public Text startButtonText;
	public Button startButton;
	public Image expIconPrefab;


	bool exitting;

	List<Image> expImgs = new List<Image>();
	public List<LobbyPlayerPanel> playerPanels = new List<LobbyPlayerPanel>();

	protected override void Awake() {
		base.Awake();
		foreach(var panel in playerPanels) {
			panel.Toggled += ToggleSlot;
		}
	}

	/// <summary>
	/// Each enable resets the slots so that only the first is open, ties every slot to the local
	/// player, and clears the exit flag.
	/// </summary>
	void OnEnable(){
		foreach(var panel in playerPanels) {
			panel.open = false;
			panel.player = Xenoshyft.Player.localPlayer;
		}
		playerPanels[0].open = true;
		
		expansions = Game.instance.Expansions;
		UpdateExpansions();
		exitting = false;
	}
	
	public override void OnButtonClick(string buttonName) {
		if(buttonName=="QuitGame"){
			PhotonNetwork.LeaveRoom();
			exitting = true;
			OnBackButton();
		}
		else if(buttonName == "StartGame"){
			if(PhotonNetwork.isMasterClient) {
				Debug.Log("Initializing...");
				StatusPanel.ShowMessage("Initializing...",StatusMessageType.NORMAL,0f);
				startButton.interactable = false;
				foreach(var p in playerPanels) {
					var slot = p as SoloPlayerPanel;
					// Each open slot with no division sends one randomize RPC to the local player.
					if(slot.open && !slot.Division) {
						Game.instance.photonView.RPC("RPC_RandomizeDivision",Xenoshyft.Player.localPlayer.photonPlayer);
					}
				}
				Game.StartGame();
			}
		}
		else
		{
			base.OnButtonClick(buttonName);
		}
	}

	/// <summary>
	/// Skipped after QuitGame so slots stop updating while leaving. Example: with slots open as
	/// [yes, no, yes] and two divisions, slot 0 gets division 0 and slot 2 gets division 1; with
	/// only one division, slot 2 gets null.
	/// </summary>
	void FixedUpdate() {
		if(exitting)
			return;
		if(!Xenoshyft.Player.localPlayer)
			return;

		var divcount = 0;
		for (var i = 0; i < playerPanels.Count; i++)
		{
			var slot = playerPanels[i] as SoloPlayerPanel;
			if (!slot.open)
			{
				continue;
			}
			slot.Division = Game.instance.divisions.Count > divcount ? Game.instance.divisions[divcount] : null;
			divcount++;
		}
	}
	
	public void ToggleSlot(LobbyPlayerPanel p) {
		p.open = !p.open;
	}

	private void UpdateExpansions() {
		expansions = Game.instance.Expansions;
		
		while(expImgs.Count > 0) {
			Destroy(expImgs[0].gameObject);
			expImgs.RemoveAt(0);
		}
		
		foreach (Expansion ex in expansions) {
			// The expansion with id 0 gets no icon.
			if (ex.id == 0)
				continue;
			
			Image expImg = Instantiate( expIconPrefab );
			expImg.sprite = ex.coverArt;
			expImg.transform.SetParent( expansionsContainer );
			expImg.transform.localPosition = Vector3.zero;
			expImg.transform.localScale = Vector3.one;
			
			expImgs.Add(expImg);
		}
	}
}
