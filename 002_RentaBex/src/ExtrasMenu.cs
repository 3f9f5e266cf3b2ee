/*
 * Handles the extras buttons. Support and achievements each report a screen name to analytics
 * before opening, the rulebook opens the configured address in the browser, and any other name
 * goes to the base menu.
 */
using UnityEngine;
using UnityEngine.UI;
using TorsaNix.Foundation;

public class ExtrasMenu : Menu
{
	public Button btAchievements;
	public string rulebookURL = "http://publisher.example/rules";
	protected override void Awake()
	{
		base.Awake();
	}
	public override void OnButtonClick(string buttonName)
	{
		if (buttonName == "Support")
		{
			CoreApplication.Instance.AnalyticsManager.SetCurrentScreen("customer_support", null, null);
			SupportManager.Feedback ();
		}
		else if (buttonName == "Rulebook")
		{
			Application.OpenURL(rulebookURL);
		}
		else if (buttonName == "Achievements")
		{
			CoreApplication.Instance.AnalyticsManager.SetCurrentScreen("achievements", null, null);
			AchievementManager.ShowAchievements ();
		}
		else
		{
			base.OnButtonClick(buttonName);
		}
	}
}
