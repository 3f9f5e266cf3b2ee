/*
 * Routes the new-game menu's buttons: Tutorial creates a tutorial room, SoloPlay starts or resumes
 * a solo game, NordadexLobby and Profile first require the public and private tokens, and any
 * other name goes to Menu.OnButtonClick, which shows the menu of that name. Buttons in
 * networkedButtons are interactable only while NetworkManager.ready or NetworkManager.OfflineMode
 * is true, rechecked on enable and each physics step. Photon callbacks handle room failures, and
 * in LOAD mode they initialize the game from the saved state.
 */
using UnityEngine;
using System.Collections.Generic;
using Xenoshyft;
using UnityEngine.UI;

/// <summary>
/// Creation menu - Offline, custom game and quickmatch
/// </summary>
public class NewGameMenu : Menu {
	public GameObject profile;
	public NordadexLogin login;
	public List<XenoButton> networkedButtons = new List<XenoButton>();

	void OnEnable() {
		RefreshNetworkButtons();
	}

	void FixedUpdate() {
		RefreshNetworkButtons();
	}
	
	/// <summary>
	/// Runs on every FixedUpdate so the buttons follow changes in connection state without any
	/// event.
	/// </summary>
	private void RefreshNetworkButtons() {
		bool networked = NetworkManager.ready || NetworkManager.OfflineMode;
		foreach (var button in networkedButtons) {
			Button btn = button.GetComponent<Button>();
			btn.interactable = networked;
		}
	}

	public override void OnButtonClick(string buttonName){
		Debug.Log("****************OnButtonClick******************: "+buttonName);
		// Clearing autoDisable keeps this menu's GameObject active after any later exit animation.
		if(buttonName == "Tutorial") {
			autoDisable = false;
			MenuController.CreateTutorialRoom();
			return;
		}
		else if(buttonName == "SoloPlay"){
			
			// A null saved state means there is nothing to resume, so a new solo game starts
			// directly; otherwise button 0 resumes the saved game and button 1 starts a new one
			// (see ContinueGameDialogClick).
			if(XenoShyftApp.instance.state == null){
				CreateGame(true);
			} else {
				DialogBox.ShowDialog( 
				                     new[] {"CONTINUE", "START NEW"}, 
				                     "WARNING", 
				                     ContinueGameDialogClick, 
				                     Color.yellow, 
				                     "There's a saved solo game. Do you wish to continue it or start a new one?\nThe saved game will be overwritten by a new game.");
			}
			return;
		}
		else if(buttonName == "NordadexLobby" || buttonName == "Profile") {
			// The public token is checked before the private token; a click that fails either
			// check stops here, so the lobby or profile opens only on a later click.
			if(!NordadexManager.instance.HasPublicToken) {
				NordadexManager.instance.Init();
				return;
			}
			if(!NordadexManager.instance.HasPrivateToken) {
				login.ShowPopup();
				return;
			}
		}

		// If the network is not ready, this click only connects and does not show the lobby; if it
		// is ready, the click falls through to base and the menu named "NordadexLobby" is shown.
		if(buttonName == "NordadexLobby" && !NetworkManager.ready) {
			NetworkManager.Connect();
		}
		else if(buttonName == "Profile") {
			profile.SetActive(true);
		}
		else {
			base.OnButtonClick(buttonName);
		}
	}
	private void ContinueGameDialogClick( DialogBox dialogBox, Button buttonClicked ){
		dialogBox.Dismiss();
		if(dialogBox.buttons.IndexOf(buttonClicked) == 0 ){
			LoadGame();
		} else {
			CreateGame(true);
		}
	}

	void OnPhotonRandomJoinFailed(object[] codeAndMsg) {
		Debug.Log("Can't join random room! Message: " + codeAndMsg[1]);
		StatusPanel.ShowMessage("No room found! Creating Game...",StatusMessageType.WARNING,.5f);

		CreateGame();
	}

	/// <summary>
	/// Game.soloPlay is set before the dialog opens, and HideActiveMenu then clears the active menu
	/// and plays its exit animation.
	/// </summary>
	private void CreateGame(bool soloMode = false) {
		Game.soloPlay = soloMode;
		CreateGameDialog.ShowDialog(soloMode);
		MenuController.HideActiveMenu();
	}

	/// <summary>
	/// Only LOAD mode acts here; the first allowed expansion is passed as the primary one, so
	/// allowedExpansions must hold at least one entry.
	/// </summary>
	void OnCreatedRoom() {
		if(Game.gameStartMode == GameStartMode.LOAD) {
			var state = Game.stateToLoad;
			Game.Initialize(state.allowedExpansions[0], state.enemyType, state.allowedExpansions, state.difficulty);
		}
	}

	void OnPhotonJoinRoomFailed(object[] codeAndMsg) {
		StatusPanel.ShowMessage("Error joining room, please try again shortly.",StatusMessageType.ERROR,1f);
	}

	public void LoadGame() {
		StatusPanel.ShowMessage("Initializing...",StatusMessageType.NORMAL,0f);
		Game.LoadGame(XenoShyftApp.instance.state);
	}

}
