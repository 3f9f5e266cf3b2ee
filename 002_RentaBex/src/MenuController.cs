using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// A MonoBehaviour that controlls Menu animations and visibility
/// </summary>
public class MenuController : MonoBehaviour {
	/// <summary>
	/// The list of menus
	/// </summary>
	public Menu[] menus;

	/// <summary>
	/// The logo image
	/// </summary>
	public Image logo;
	/// <summary>
	/// The logo Blur Image
	/// </summary>
	public Image logoBlur;
	/// <summary>
	/// The publisher logo object
	/// </summary>
	public GameObject dordatorLogo;
	/// <summary>
	/// The backgroung image
	/// </summary>
	public Image background;
	/// <summary>
	/// The exit button
	/// </summary>
	public Image exitButton;

	/// <summary>
	/// The Menu Camera
	/// </summary>
	public Camera menuCam;

	/// <summary>
	/// Shows "V" followed by the network version, set in Start.
	/// </summary>
	public Text versionLabel;

	/// <summary>
	/// The scaler.
	/// </summary>
	CanvasScaler scaler;

	/// <summary>
	/// The singleton MenuController instance
	/// </summary>
	public static MenuController instance;
	/// <summary>
	/// The current active menu.
	/// </summary>
	static Menu activeMenu;
	/// <summary>
	/// If there's a game invitation dialog box open, keep a reference to avoid opening one every time we enter a new panel
	/// </summary>
	private DialogBox invitationBox;

	/// <summary>
	/// Determines if the main elements are already hidden
	/// </summary>
	bool mainElementsHidden;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake(){
		// Last instance awakened wins; the static ShowMenu and Dismiss helpers route through it.
		instance = this;

		float targetAR = (float)Screen.width/(float)Screen.height; 
		
		// On screens at least as wide as 16:9 the canvas scales by height so tall layouts are not
		// cropped.
		if(targetAR >= 1.78f){
			scaler = GetComponent<CanvasScaler>();
			scaler.matchWidthOrHeight = 1;
		}

		if(NordadexManager.instance){
			// Unsubscribed in OnDestroy so the manager does not call a destroyed controller.
			NordadexManager.instance.OnInvitationRecieved += OnInvitationRecieved;
		}
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start () {
		ShowMenu("MainMenu");
		versionLabel.text = "V"+NetworkManager.Version;
	}

	/// <summary>
	/// This Unity event is sent when <see cref="MonoBehaviour"/> is enabled.
	/// </summary>
	void OnEnable(){
		// Hides every menu, then leaves only the first visible, so menus[0] must be the starting
		// menu and the array must not be empty.
		foreach(Menu m in menus){
			m.gameObject.SetActive (false);
		}
		
		menus[0].gameObject.SetActive (true);
		
		logo.gameObject.SetActive (true);
		logoBlur.gameObject.SetActive (true);
		dordatorLogo.SetActive (true);
		exitButton.gameObject.SetActive(false);
	}

	void OnDestroy(){
		instance = null;

		if(NordadexManager.instance){
			NordadexManager.instance.OnInvitationRecieved -= OnInvitationRecieved;
		}
	}

	public void ShowGameInvitation( GameInvitation invitation ){
			
		invitationBox = DialogBox.ShowDialog(new string[]{"ACCEPT", "REJECT"}, "GAME INVITATION", delegate( DialogBox box, Button button ) {
			
			box.Dismiss();
			
			invitationBox = null;

			// The first button is ACCEPT; anything else counts as a rejection.
			if(box.buttons.IndexOf( button ) == 0){
				NordadexManager.instance.AcceptInvitation( invitation );
			} else {
				NordadexManager.instance.SendRejectMessage( invitation );

				// After rejecting, asks again so another queued invitation can be offered.
				NordadexManager.instance.CheckPendingInvitations();
			}
		}, Color.yellow, string.Format("{0} INVITED YOU TO PLAY A NEW GAME.", invitation.senderName));
	}

	private void OnInvitationRecieved( GameInvitation invitation ){
		// if held onto a reference, don't open a new one
		if(invitationBox){
			return;
		}

		if(activeMenu && activeMenu.CanAcceptInvitations) {
			ShowGameInvitation(invitation);
		} else if(DialogBox.dialogBoxes.Count>0){
			// Otherwise an invitation is shown only when the top dialog is a solo-mode game
			// creation dialog.
			CreateGameDialog createGameDialog = DialogBox.dialogBoxes[DialogBox.dialogBoxes.Count-1] as CreateGameDialog;
			Debug.Log(createGameDialog, createGameDialog);
			if(createGameDialog && createGameDialog.SoloMode){
				ShowGameInvitation(invitation);
			}
		}
	}

	/// <summary>
	/// Hides the active menu.
	/// </summary>
	public static void HideActiveMenu(){
		// Cleared before exiting so a second call does nothing to the same menu.
		Menu menu = activeMenu;
		activeMenu = null;

		if(menu)
			menu.AnimateExit();
	}

	/// <summary>
	/// Dismisses the Menu and shows the GameBoard
	/// </summary>
	public static void Dismiss(){

		TorsaNix.Foundation.CoreApplication.Instance.AnalyticsManager.SetCurrentScreen("in-game", null, null);

		HideActiveMenu();

		Debug.Log("MenuController being dismissed");

		instance.RemoveMainElements();

		StatusPanel.Toggle(false);

		instance.StartCoroutine(instance.AnimateDismiss());
	}

	/// <summary>
	/// Animates the dismiss and dissapears the instance
	/// </summary>
	IEnumerator AnimateDismiss(){
		
		// The half-second wait matches this fade before the menu objects are destroyed.
		instance.background.CrossFadeAlpha(0, .5f, true);

		yield return new WaitForSeconds(.5f);

		GameController.instance.inGameUI.canvas.enabled = true;

		Destroy (gameObject);
		Destroy (menuCam.gameObject);
		
		// Runs after this object's Destroy, which only takes effect at frame end, so the rest of
		// this coroutine still runs.
		AppController.UnloadMainMenu();
	}

	/// <summary>
	/// Shows a menu.
	/// </summary>
	/// <param name="name">Name.</param>
	public static void ShowMenu(string name){
		if(name!=null && name != string.Empty){
			Debug.Log("<color=blue>Showing menu:</color> " + name);
			instance.StartCoroutine(instance.DoShowMenu(name));
		}
	}

	public IEnumerator DoShowMenu( string name ){

		// Unreachable via ShowMenu, which filters empty names; kept for direct callers.
		if(name == string.Empty)
			yield break;
		
		Menu lastMenu = activeMenu;
		
		foreach(Menu menu in instance.menus){			
			if((menu.name==name)){ 
				
				// Re-showing the active menu is a no-op, avoiding replaying its entrance.
				if(activeMenu==menu) //if showing the same, dont do anything
					yield break;
				
				activeMenu = menu;
				
				break;
			}			
		}

		// If no menu matched the name, activeMenu stays unchanged and nothing exits.
		if(lastMenu && lastMenu != activeMenu) {
			yield return StartCoroutine(lastMenu.DoAnimateExit());
		}

		var analyticsManager = TorsaNix.Foundation.CoreApplication.Instance.AnalyticsManager;
		analyticsManager.SetCurrentScreen(name, null, null);

		// Dereferences activeMenu, so the name must match a menu unless one is already active.
		StatusPanel.Toggle(!activeMenu.hidesStatusPanel);

		if(activeMenu.hidesMainElements) {
			// When the logos are still on screen, the menu waits for their exit animation before
			// appearing.
			if(instance.RemoveMainElements()) {
				yield return instance.StartCoroutine(instance.WaitAndShowNextMenu());
				yield break;
			}
		}
		else {
			instance.AddMainElements();
		}
		activeMenu.gameObject.SetActive (true);

		yield return StartCoroutine(activeMenu.AnimateEntrance());
		// Invitations that arrived during the transition are rechecked once the new menu is fully
		// shown.
		NordadexManager.instance.CheckPendingInvitations();
	}

	private IEnumerator WaitAndShowNextMenu() {
		// Skips one frame so the logo exit animation just started has begun playing.
		yield return null;
		while(instance.logo.GetComponent<Animation>().isPlaying) {
			yield return null;
		}
		activeMenu.gameObject.SetActive (true);
		yield return StartCoroutine(activeMenu.AnimateEntrance());
	}

	/// <summary>
	/// Removes the main elements.
	/// </summary>
	bool RemoveMainElements(){
		if(mainElementsHidden)
			return false;

		mainElementsHidden = true;

		instance.logo.GetComponent<Animation>().Play("LogoExit");
		instance.logoBlur.GetComponent<Animation>().Play("LogoBlurExit");
		instance.dordatorLogo.GetComponent<Animation>().Play("DORDATORLogoExit");
		instance.exitButton.GetComponent<Animation>().Play("ExitButtonExit");
		return true;
	}

	bool AddMainElements() {
		// The Loading menu never shows the exit button, even if it was already visible.
		if(!mainElementsHidden && activeMenu.name == "Loading") {
			instance.exitButton.GetComponent<Animation>().Play("ExitButtonExit");
		}
		if(!mainElementsHidden)
			return false;

		mainElementsHidden = false;

		instance.logo.GetComponent<Animation>().Play("LogoEnter");
		instance.logoBlur.GetComponent<Animation>().Play("LogoBlurEnter");
		instance.dordatorLogo.GetComponent<Animation>().Play("DORDATORLogoEnter");
		if(activeMenu.name != "Loading") {
			instance.exitButton.GetComponent<Animation>().Play("ExitButtonEnter");
		}
		return true;
	}

	/// <summary>
	/// Called by the publisher logo button - Opens the publisher's website.
	/// </summary>
	public void OnDORDATORClicked(){
		Application.OpenURL("http://www.publisher.example");
	}

	/// <summary>
	/// Called by the distributor logo button - Opens the distributor's website.
	/// </summary>
	public void OnNordadexClicked(){
		Application.OpenURL("http://www.distributor.example");
	}

	/// <summary>
	/// Called by Exit Button - Quits the game.
	/// </summary>
	public void OnExitClicked(){
		DialogBox.ShowDialog(
			new string[]{"CANCEL", "OK"}, 
			"CONFIRM", 
			delegate(DialogBox dialog, Button button){
				dialog.Dismiss();
				// Index 1 is OK; CANCEL only closes the dialog.
				if(dialog.buttons.IndexOf(button) == 1){
					Debug.Log("Application Quitting");
					Application.Quit();
				}
			}, 
			Color.red, 
			"Are you sure you want to quit?" 
			);

	}

	public static void CreateTutorialRoom()
	{
		Game.gameStartMode = GameStartMode.TUTORIAL;

		// Room name "Tutorial"; play continues from OnCreatedRoom and OnJoinedRoom once it exists.
		NetworkManager.CreateRoom("Tutorial", false, false);
		
		StatusPanel.ShowMessage("Initializing...", StatusMessageType.NORMAL, 0);
	}

	void OnCreatedRoom()
	{
		Debug.Log("OnCreatedRoom for " + Game.gameStartMode);

		switch(Game.gameStartMode) {
			case GameStartMode.TUTORIAL:
			TutorialGame.Initialize();
			break;
		}
	}

	void OnJoinedRoom()
	{
		Debug.Log("OnJoinedRoom for " + Game.gameStartMode);

		switch(Game.gameStartMode)
		{
            case GameStartMode.TUTORIAL:
                // The tutorial always uses the MED_BAY division for the local player.
                Game.SelectDivision(CardID.MED_BAY, PhotonNetwork.player);
                Game.StartGame();
                break;
			case GameStartMode.NORMAL:
				if(!Game.soloPlay) {
					ShowMenu("GameLobby");
				}
				else {
					ShowMenu("SoloLobby");
				}
				break;
			case GameStartMode.LOAD:
				// A loaded game reselects every saved division for the local player before
				// starting.
				foreach (Division.DivisionState divisionState in Game.stateToLoad.divisions)
				{
					Game.SelectDivision(divisionState.id, PhotonNetwork.player);
				}
				Game.StartGame();
				break;
		}
	}


}
