/*
 * Shows a random loading hint every five seconds until the game starts. Hints that disallow the
 * current platform are dropped once in Awake. While enabled, the menu turns off status news and
 * listens for GAME_START, which stops the hints, starts the next music track half a second later
 * and dismisses the menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class Hint
{
	[TextArea(3, 5)]
	public string text;
	public List<RuntimePlatform> disallowedPlatforms;
}

public class LoadingMenu : Menu, IEventListener
{
	public List<Hint> hints;
	public Text hintLabel;

	protected override void Awake()
	{
		base.Awake();

		//removed any tips that only make sense for desktop
		for (int i = 0; i < hints.Count; i++)
		{
			if (hints[i].disallowedPlatforms.Contains(Application.platform))
			{
				Debug.Log("Removing inapropriate hint: " + hints[i].text);
				hints.RemoveAt(i);
				// Steps back after RemoveAt so the hint shifted into slot i is checked as well.
				i--;
			}
		}
	}

	private void OnEnable()
	{
		StatusPanel.newsEnabled = false;
		NotificationCenter.AddListener(this, Notification.GAME_START);
		StartCoroutine("ShowHints");
	}
	private void OnDisable()
	{
		StatusPanel.newsEnabled = true;
		NotificationCenter.RemoveListener(this);
	}
	IEnumerator ShowHints()
	{
		while (true)
		{
			hintLabel.text = hints[Random.Range(0, hints.Count)].text.ToUpper();
			yield return new WaitForSeconds(5);
		}
	}

	public void Notify(Notification n, object data)
	{
		if (n == Notification.GAME_START)
		{
			NotificationCenter.RemoveListener(this);
			StartCoroutine(EndLoading());
		}
	}

	IEnumerator EndLoading()
	{
		StopCoroutine("ShowHints");
		yield return new WaitForSeconds(0.5f);
		SoundManager.PlayNextTrack();
		MenuController.Dismiss();
	}

}
