/*
 * Hosts an OptionsScreen, reusing one already placed as the first child or else instantiating the
 * prefab, and sends its "Back" button to the inherited back navigation.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Options Menu.
/// </summary>
public class OptionsMenu : Menu { 
	public OptionsScreen optionsPrefab;

	private OptionsScreen optionsScreen;

	protected override void Awake(){
		if(transform.childCount > 0)
			optionsScreen = transform.GetChild( 0 ).GetComponent<OptionsScreen>();

		if(!optionsScreen)
			optionsScreen = Instantiate( optionsPrefab );

		RectTransform rt = optionsScreen.transform as RectTransform;
		rt.SetParent( transform, false );

		optionsScreen.OptionsHandler += OptionsHandler;
		
		base.Awake();
	}

	void OnEnable(){
		float aspectRatio = (float) Screen.width * 1f / (Screen.height * 1f);

		// A 4:3 screen (1024x768 gives 1.33) moves the screen up by 76 units; anything wider than
		// 1.34 keeps it at 0.
		int yOffset = aspectRatio > 1.34f ? 0 : 76;

		RectTransform t = optionsScreen.transform as RectTransform;

		t.anchoredPosition = new Vector2( 0, yOffset );
	}
	void OptionsHandler( OptionsScreen os, string buttonName )
	{
		if(buttonName == "Back")
			OnBackButton();
	}
}
