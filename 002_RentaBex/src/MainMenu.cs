/*
 * Handles the main menu buttons. Tutorial sets autoDisable to false and creates a tutorial room,
 * more games opens a promotion popup, and other buttons go to the base menu and then mark the next
 * game as a normal start. The store button stays disabled until expansions are initialized.
 */
using UnityEngine;
using UnityEngine.UI;

using TorsaNix.Foundation;


public class MainMenu : Menu
{
	public Button storeButton;
	public RentaBex.CrossPromo.Plugin.View.CrossPromoView crossPromoView;
	public override void OnButtonClick(string buttonName)
	{
		if (buttonName == "Tutorial")
		{
			// create a room and that will it
			autoDisable = false;
			MenuController.CreateTutorialRoom();
		
		}
		else if (buttonName == "MoreGames")
		{
			crossPromoView.ShowMoreGamesPopup();
		}
		else
		{
			base.OnButtonClick(buttonName);
			Game.gameStartMode = GameStartMode.NORMAL;
		}
	}

	private void OnCreatedRoom()
	{
		Debug.Log("Initializing Tutorial");
	}

	private void FixedUpdate()
	{
		storeButton.interactable = ExpansionManager.Initialized;
	}

	DialogBox exitBox;
	protected override void OnBackButton()
	{
		// Only one quit dialog is open at a time; CONFIRM is button index 1 and quits the
		// application.
		if (exitBox)
			return;

		exitBox = DialogBox.ShowDialog(new string[] { "CANCEL", "CONFIRM" }, "WARNING",
		(dialog, button) =>
		{
			dialog.Dismiss();
			if (dialog.buttons.IndexOf(button) == 1)
			{
				Application.Quit();
			}
			exitBox = null;
		}, Color.yellow,"Are you sure you want to quit?");	
	}
}
