/*
 * Binds the options screen's sliders and toggles to the stored `Options` values and the
 * `SoundManager` volumes. Controls are loaded from storage on enable and written back by
 * per-control handlers, and `Options` is saved when the screen is disabled, when the app pauses
 * and when it quits. Which controls are usable depends on whether a game, or a tutorial game, is
 * running. Button clicks are handled locally for "Change" and "Privacy" and then forwarded to
 * `OptionsHandler` subscribers.
 */
using UnityEngine;
using UnityEngine.UI;
using Xenoshyft;
using TorsaNix.Foundation;

public class OptionsScreen : MonoBehaviour {
    public delegate void OptionsClosedHandler(OptionsScreen optionsScreen, string buttonName);

    public event OptionsClosedHandler OptionsHandler;

    public Slider audioSlider;
    public Slider musicSlider;
    public Slider zoomSensitivitySlider;
    public Text callsignLabel;
    public Toggle skipToggle;
    public Toggle disableAnimToggle;
    public Toggle lowQualityToggle;
    public Toggle staticCameraModeToggle;
    public Toggle hoverZoomToggle;
    public Button btCAllSign;
    public Button btQuit;

	/// <summary>
	/// Hover zoom and the zoom slider's row are always hidden. The callsign button works only while
	/// no game is running.
	/// </summary>
	void Awake () {
        hoverZoomToggle.gameObject.SetActive(false);
        zoomSensitivitySlider.transform.parent.gameObject.SetActive(false);
        btCAllSign.interactable = !Game.instance;
	}
	
	void OnEnable () {
        audioSlider.value = SoundManager.LinearAudioVolume;
        musicSlider.value = SoundManager.LinearMusicVolume;
        skipToggle.isOn = Options.autoSkipCombat.Value;
        disableAnimToggle.isOn = Options.disableAnimation.Value;
        lowQualityToggle.isOn = Options.lowQuality.Value;
        hoverZoomToggle.isOn = Options.hoverZoomMode.Value;
        staticCameraModeToggle.isOn = Options.staticCameraMode.Value;

        // In a tutorial game the static camera toggle is shown but locked.
        if (Game.instance && Game.instance is TutorialGame) {
            staticCameraModeToggle.interactable = false;
        }
        else {
            staticCameraModeToggle.interactable = true;
        }

        // An empty stored callsign is displayed as "NONE".
        callsignLabel.text = Player.LocalPlayerName == string.Empty ? "NONE" : Player.LocalPlayerName;
        zoomSensitivitySlider.value = Options.zoomSensitivity;
        // Quit is offered only while a game exists.
        btQuit.gameObject.SetActive(Game.instance != null);
    }

    void OnDisable () {
        Debug.Log("OptionsScreen being disabled, saving");
        Options.Save();
    }

    void OnApplicationPause(bool paused) {
        if (paused) {
            Options.Save();
        }
    }

    void OnApplicationQuit() {
        Options.Save();
    }

    public void MusicVolume (float vol) {
        SoundManager.LinearMusicVolume = vol;
    }

    public void AudioVolume (float vol) {
        SoundManager.LinearAudioVolume = vol;
    }

    public void ZoomSensitivity (float sensitivity) {
        Options.zoomSensitivity.Value = sensitivity;
    }

    public void SkipToggleChanged (bool val) {
        Options.autoSkipCombat.Value = val;
    }

    public void DisableAnimToggleChanged (bool val) {
        Options.disableAnimation.Value = val;
    }

    /// <summary>
    /// The restart warning appears only during a game and only when the value actually changes. The
    /// second argument to `SetLowQuality` is true exactly when no game is running.
    /// </summary>
    public void LowQualityToggleChanged (bool val) {
        if (Game.instance && val != Options.lowQuality.Value) {
            DialogBox.ShowDialog(new string[] {"OK"}, "WARNING", 
            (DialogBox box, Button buttonClicked) => {
                box.Dismiss();
            }, Color.yellow, "You will have to restart your game for some of the changes to be applied.");
        }

        AppController.SetLowQuality(val, Game.instance == null);
    }

    public void HoverZoomToggleChanged (bool val) {
        Options.hoverZoomMode.Value = val;
    }

    public void StaticCameraToggleChanged (bool val) {
        Options.staticCameraMode.Value = val;
    }

    public void OnButtonClick (string buttonName) {
        //use this function to respond to button clicks instead of assigning them to the OptionsHandler
        if (buttonName == "Change") {
            // Opens the name dialog. Its `Click` handler refreshes the callsign label from the
            // stored name and dismisses the dialog.
            var dui = Resources.Load<NameSelectionDialog>("UI/NameSelectionDialog");
            dui = Instantiate(dui);
            dui.Click += (DialogBox dialogBox, Button buttonClicked) => {
                callsignLabel.text = Player.LocalPlayerName == string.Empty ? "NONE" : Player.LocalPlayerName;
                dui.Dismiss();
            };
        } else if (buttonName == "Privacy") {
            CoreApplication.Instance.AnalyticsManager.CheckPrivacy(true);
        }

        // Subscribers get every button name, including "Change" and "Privacy" after their local
        // handling.
        if (OptionsHandler != null) {
            OptionsHandler(this, buttonName);
        }
    }
}
