/*
 * Shows the current user's profile from NordadexManager each time the panel is enabled, and passes
 * its buttons on to the manager's password reset, profile page and logout calls. Refresh fills in
 * the names, avatar, partner icons and win figures for a logged-in user; otherwise it blanks them
 * and tries again every half second. Closing only deactivates the GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using RentaBex.Common.Plugin.UI;
using TorsaNix.Foundation;
using TorsaNix.RestApi;
using RentaBex.PlayReal.Plugin.Utils;
using RentaBex.Common.Plugin.Utils;
using TorsaNix.Web;
using TorsaNixPartnerID = TorsaNix.RestApi.PartnerID;

public class NordadexProfile : MonoBehaviour
{
	/// <summary>
	/// Inspector-assigned UI references that Refresh and the reset callback write to directly.
	/// </summary>
	[System.Serializable]
	public class ProfileUIElements
	{
		public Image imgAvatar;
		public Text lblPlayerName;
		public Text lblEmail;
		public Text lblID;
		public Text lblWins;
		public Text lblLosses;
		public Text lblWinRate;
		public GameObject iconGameCenter;
		public GameObject iconSteam;
		public GameObject iconGooglePlay;
		public GameObject iconFacebook;
		public Button btLogout;
		public Button btReset;
		public Button btAccountInfo;
		public Popup PopupMessage;
	}
	public ProfileUIElements ui;
	/// <summary>
	/// The avatar download in flight, kept so that LoadAvatar can stop it before starting another;
	/// it is cleared when a download finishes.
	/// </summary>
	private IEnumerator loadCoroutine;

	private void LoadAvatar(string url, Image img)
	{
		// Stopping the earlier download first means only the latest requested URL can set the
		// sprite.
		if (loadCoroutine != null)
			StopCoroutine(loadCoroutine);

		if (string.IsNullOrEmpty(url))
			img.sprite = null;
		else
		{
			loadCoroutine = LoadAvatarCoroutine(url, img);
			StartCoroutine(loadCoroutine);
		}
	}

	private IEnumerator LoadAvatarCoroutine(string url, Image img)
	{
		WWW www = new WWW(url);

		while (!www.isDone)
			yield return null;

		Texture2D texture = www.texture;

		// The double negation uses UnityEngine.Object's bool conversion, so a missing or destroyed
		// texture clears the sprite.
		if (!!texture)
			img.sprite = Sprite.Create
				(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero, 100);
		else
			img.sprite = null;

		loadCoroutine = null;
	}

	void OnEnable()
	{
		Refresh();
	}

	void Refresh()
	{
		User user = NordadexManager.instance.UserDetails;
		com.zenmerix.Player player = NordadexManager.instance.LocalPlayer;
		List<User.Partner> partners = null;
		Stats stats = null;

		// A user without a login name counts as logged out.
		bool isUserLogged = user != null && !string.IsNullOrEmpty(user.LoginName);

		ui.btLogout.interactable = isUserLogged;
		ui.btReset.interactable = isUserLogged;
		ui.btAccountInfo.interactable = isUserLogged;

		ui.lblPlayerName.text = isUserLogged ? user.LoginName : string.Empty;
		ui.lblEmail.text = isUserLogged ? user.Email : string.Empty;
		ui.lblID.text = isUserLogged ? "ID: " + user.UserId : string.Empty;

		if (isUserLogged)
		{
			// Prefers the player's portrait. Otherwise the avatar URL loads in a coroutine on
			// CoreApplication.Instance, which is not stopped when this panel closes.
			if (player != null)
				AvatarPortraitLoader.LoadPlayerAvatar(player, ui.imgAvatar);
			else if (!string.IsNullOrEmpty(user.Avatar))
				CoreApplication.Instance.StartCoroutine(TextureLoader.LoadTexture(user.Avatar, ui.imgAvatar));

			partners = new List<User.Partner>(user.Partners);

			stats = NordadexManager.instance.stats;
		}
		else
		{
			ui.imgAvatar.sprite = null;
			// Runs again after half a second of real time, which Time.timeScale does not affect;
			// this repeats until a login appears or the panel is deactivated.
			StartCoroutine(RefreshCoroutine(0.5f));
		}

		if (partners != null)
		{
			// Each icon shows when any partner entry has that partner id.
			ui.iconGameCenter.SetActive(partners.Find(p => p.partnerId == (int)TorsaNixPartnerID.GameCenter) != null);
			ui.iconSteam.SetActive(partners.Find(p => p.partnerId == (int)TorsaNixPartnerID.Steam) != null);
			ui.iconGooglePlay.SetActive(partners.Find(p => p.partnerId == (int)TorsaNixPartnerID.GooglePlay) != null);
			ui.iconFacebook.SetActive(partners.Find(p => p.partnerId == (int)TorsaNixPartnerID.Facebook) != null);
		}
		else
		{
			ui.iconGameCenter.SetActive(false);
			ui.iconSteam.SetActive(false);
			ui.iconGooglePlay.SetActive(false);
			ui.iconFacebook.SetActive(false);
		}

		if (stats != null)
		{
			ui.lblLosses.text = stats.Losses.ToString();
			ui.lblWins.text = stats.Victories.ToString();

			// With no games played the rate is N/A, which also keeps the division below from
			// dividing by zero.
			if (stats.Victories + stats.Losses <= 0)
				ui.lblWinRate.text = "N/A";
			else
			{
				// The float cast avoids integer division: 3 wins and 1 loss give 0.75, which P1
				// shows as 75.0 percent.
				float ratio = (float)stats.Victories / (stats.Victories + stats.Losses);
				ui.lblWinRate.text = ratio.ToString("P1");
			}
		}
		else
		{
			ui.lblLosses.text = string.Empty;
			ui.lblWins.text = string.Empty;
			ui.lblWinRate.text = string.Empty;
		}
	}
	IEnumerator RefreshCoroutine(float delay = 0.5f)
	{
		yield return new WaitForSecondsRealtime(delay);
		Refresh();
	}

	void OnPasswordResetComplete(WebError webError)
	{
		if (webError != null)
		{
			// Only an ApiResponseError has a description, so any other error shows "No Response".
			var error = webError as RentaBex.Common.Plugin.Domain.ApiResponseError;
			ui.PopupMessage.Show("ERROR", error == null ? "No Response" : error.error_description, () =>
			{ });
		}
		else
			ui.PopupMessage.Show("RESET PASSWORD", "We sent you an e-mail. Please follow the instructions to retrieve your password", () =>
			{ });
	}

	public void OnResetClick()
	{
		// Expects UserDetails to be set; Refresh makes this button interactable only for a
		// logged-in user.
		NordadexManager.instance.ResetPassword(NordadexManager.instance.UserDetails.UserId, OnPasswordResetComplete);
	}

	public void OnAccountInfoClick()
	{
		NordadexManager.instance.OpenProfileURL();
	}

	public void OnDoneClick()
	{
		Close();
	}

	public void OnLogoutClick()
	{
		// Deactivating the panel also stops any refresh still waiting.
		Close();
		NordadexManager.instance.Logout();
	}

	void Close()
	{
		gameObject.SetActive(false);
	}
}
