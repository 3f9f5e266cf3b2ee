/*
 * Fills a result dialog: a win or loss plays its voice clip and sets the title, its colour and a
 * message, the loss message naming the round and wave reached.
 */
using UnityEngine;
using UnityEngine.UI;

public class VictoryDialog : DialogBox
{
	public AudioClip victoryAudio, defeatAudio;
	
	public void SetVictory(bool win)
	{
		if (win)
		{
			SoundManager.PlayVO(victoryAudio);

			title.text = "VICTORY";
			title.color = Color.green;
			text.text = "The Nortec Corporation outpost has been successfully defended.\n\n" +
				"Our mining operation was a resounding success.\n\nCongratulations, and thank you, Commander.";
		}
		else
		{
			SoundManager.PlayVO(defeatAudio);

			title.text = "DEFEAT";
			title.color = Color.red;
			text.text = "The Nortec Corporation outpost has been overrun!\n\n" +
				"Our mining operation was a failure.\n\nYou made it to Round " + Game.round + " of Wave " + Game.wave +
				".\n\nBetter luck next time,\nCommander.";
		}
	}

	protected override void DidClickButton(Button b)
	{
		// The first button leaves the network room and loads the main menu; any other, or one not
		// in the list, hides the dialog.
		int i = buttons.IndexOf(b);
		if (i == 0)
		{
			PhotonNetwork.LeaveRoom();
			AppController.LoadMainMenu();
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
}
