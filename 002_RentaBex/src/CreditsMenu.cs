/*
 * Scrolls the credits back to the top each time the menu opens.
 */
using UnityEngine;
using UnityEngine.UI;
using TorsaNix.Foundation;

public class CreditsMenu : Menu
{
	public ScrollRect scrollPanel;
	private void OnEnable()
	{
		scrollPanel.verticalNormalizedPosition = 1;
	}
}
