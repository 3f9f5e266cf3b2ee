/*
 * Base class for modal dialogs. ShowDialog loads a one-button or two-button prefab from Resources,
 * sets the title, its color, the body text and the button labels, and attaches a click handler.
 * Awake parents the box to a named canvas or to the app's default canvas, makes it transparent and
 * wires each listed button to DidClickButton for as long as the box is not dismissed; OnEnable
 * then fades it in. Dismiss fades the box out, destroys it after 0.8 s and raises OnDismiss. The
 * static dialogBoxes list tracks the boxes from Awake until Dismiss or OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class DialogBox : MonoBehaviour
{
    /// <summary>
    /// Holds whichever box ran Awake last; the static Hide acts on that box only.
    /// </summary>
    private static DialogBox instance;

    /// <summary>
    /// Removing a box that is not in the list does nothing, so both Dismiss and OnDestroy can
    /// remove the same box.
    /// </summary>
    public static List<DialogBox> dialogBoxes = new List<DialogBox>();

    public delegate void DialogClickHandler(DialogBox dialogBox, Button buttonClicked);

    public event DialogClickHandler Click;

    public event System.Action<DialogBox> OnDismiss;

    public event System.Action onClosed;

    /// <summary>
    /// Set by Dismiss; the button listeners check it so that clicks during the fade-out are
    /// ignored.
    /// </summary>
    protected bool dismissed = false;

    public Text title;

    public Text text;

    public List<Button> buttons = new List<Button>();

    public Button btClose;

    private InGameUI inGameUI;

    private CanvasGroup canvasGroup;

    const float FADE_TIME = 0.3f;

    /// <summary>
    /// Only one or two button labels choose a prefab; any other count leaves prefab null, and
    /// Instantiate then throws. Instantiate runs Awake at once, so the box is already parented and
    /// wired before its labels are set.
    /// </summary>
    public static DialogBox ShowDialog(string[] buttons, string title, DialogClickHandler handler,
                                       Color titleColor, string text = null)
    {
        DialogBox prefab = null;
        if (buttons.Length == 1)
        {
            prefab = Resources.Load<DialogBox>("UI/DialogBox");
        }

        if (buttons.Length == 2)
        {
            prefab = Resources.Load<DialogBox>("UI/ConfirmDialog");
        }

        prefab = Instantiate<DialogBox>(prefab);

        prefab.title.text = title;
        prefab.title.color = titleColor;
        prefab.text.text = text;

        if (handler != null)
        {
            prefab.Click += handler;
        }
        else
        {
            // default click handler
            prefab.Click += DefaultClickHandler;
        }


        // Labels are assigned by index, so the prefab's buttons list needs at least as many
        // entries as there are labels.
        for (int i = 0; i < buttons.Length; i++)
        {
            prefab.buttons[i].GetComponentInChildren<Text>().text = buttons[i];
        }

        return prefab;
    }

    static void DefaultClickHandler(DialogBox dialogBox, Button buttonClicked)
    {
        dialogBox.Dismiss();
    }

    // Use this for initialization
    protected virtual void Awake()
    {
        instance = this;
        canvasGroup = GetComponent<CanvasGroup>();
        if (!canvasGroup)
        {
            throw new System.Exception("DialogBoxes must have a canvas group!!");
        }

        // Starting at alpha 0 makes the fade in OnEnable start from invisible.
        canvasGroup.alpha = 0;
        GetComponent<RectTransform>().SetParent(FindTopCanvas(), false);


        foreach (var button in buttons)
        {
            // A local copy made in each iteration gives each listener its own button to capture.
            Button csharpFix = button;
            button.onClick.AddListener(() =>
            {
                if (!dismissed)
                {
                    DidClickButton(csharpFix);
                }
            });
        }

        if (btClose)
        {
            // The close button raises only onClosed and does not dismiss the box; subclasses such
            // as CreateGameDialog subscribe to it.
            btClose.onClick.AddListener(() =>
            {
                if (onClosed != null)
                    onClosed();
            });
        }

        dialogBoxes.Add(this);
    }

    protected virtual void OnEnable()
    {
        FadeTo(1.0f, FADE_TIME);
    }

    protected virtual void OnDisable()
    {
    }

    private void FadeTo(float targetAlpha, float time = FADE_TIME)
    {
        StartCoroutine(FadeCanvasGroup(targetAlpha, time));
    }

    /// <summary>
    /// t is updated after the Lerp, so the first frame shows the starting alpha. With a time of 0.3
    /// s at 60 fps, the fade takes about 18 frames, and the final assignment snaps to the exact
    /// target.
    /// </summary>
    private IEnumerator FadeCanvasGroup(float targetAlpha, float time)
    {
        float elapsed = 0.0f;
        float t = 0;
        float startingAlpha = canvasGroup.alpha;
        while (t < 1)
        {
            elapsed += Time.deltaTime;
            canvasGroup.alpha = Mathf.Lerp(startingAlpha, targetAlpha, t);
            t = elapsed / time;
            yield return null;
        }

        canvasGroup.alpha = targetAlpha;
    }

    public static void Hide()
    {
        instance.gameObject.SetActive(false);
    }

    public virtual void Show()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// The 0.8 s destroy delay is longer than FADE_TIME (0.3 s), so the fade-out finishes before
    /// the object is removed.
    /// </summary>
    public virtual void Dismiss()
    {
        if (canvasGroup)
        {
            FadeTo(0, FADE_TIME);
            Destroy(gameObject, 0.8f);
        }
        dismissed = true;
        dialogBoxes.Remove(this);
        if (OnDismiss != null)
        {
            OnDismiss(this);
        }
    }

    protected virtual void DidClickButton(Button b)
    {
        // When the box sits on the in-game canvas, that canvas is sent back before the click
        // handlers run.
        if (inGameUI)
        {
            inGameUI.SendToBack();
        }

        if (Click != null)
        {
            Click(this, b);
        }
    }

    protected virtual void OnDestroy()
    {
        // Dropping the subscribers releases their references once the object is gone.
        Click = null;
        dialogBoxes.Remove(this);
    }

    /// <summary>
    /// Returns whichever canvas named "InGameUI" or "MenuCanvas" is found first. Finding the
    /// in-game canvas also stores it and brings it to the front, which DidClickButton later undoes.
    /// </summary>
    Transform FindTopCanvas()
    {
        Canvas[] allCanvases = FindObjectsOfType<Canvas>();

        foreach (Canvas canvas in allCanvases)
        {
            if (canvas.name == "InGameUI")
            {
                inGameUI = canvas.GetComponent<InGameUI>();
                inGameUI.BringToFront();
                return canvas.transform;
            }
            else if (canvas.name == "MenuCanvas")
            {
                return canvas.transform;
            }
        }
        

        // couldn't find one so return default canvas
        return AppController.instance.canvas.transform;
    }
}
