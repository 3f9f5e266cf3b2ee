/*
 * On Awake, turns off navigation for the attached Button and plays clickSound, when set, on each
 * click.
 */
using UnityEngine;
using UnityEngine.UI;

public class XenoButton : MonoBehaviour {
	public AudioClip clickSound;

	void Awake()
	{
		Button button = GetComponent<Button>();
		button.navigation = new Navigation()
		{
			mode = Navigation.Mode.None
		};
		button.onClick.AddListener(PlayAudio);
	}

	private void PlayAudio()
	{
		if (clickSound)
		{
			SoundManager.Play(clickSound);
		}
	}
}
