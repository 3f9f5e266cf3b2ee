/*
 * A name-entry dialog that checks the text before a click is passed to the base handler. A failing
 * click either fixes the text or flags a problem, and the user has to click again. OnDisable
 * restores the input color and the subtitle captured in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using System;

public class GameNameDialog : DialogBox
{
    public InputField nameInput;

    public int maxChars;

    private Color originalInputImageColor;

    private string originalSubtitle;

    protected override void Awake()
    {
        base.Awake();
        originalInputImageColor = nameInput.image.color;
        originalSubtitle = text.text;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        nameInput.characterLimit = maxChars;
    }

    protected override void OnDisable()
    {
        nameInput.image.color = originalInputImageColor;
        text.text = originalSubtitle;
        base.OnDisable();
    }

    /// <summary>
    /// The checks run in order, and only one runs per click. For example, "Bad#Name!" has its
    /// matched characters stripped to "BadName" and is not confirmed; the next click passes through
    /// to the censor check.
    /// </summary>
    protected override void DidClickButton(Button b)
    {
        string regexPattern = @"[^\w_\' ]";

        if (nameInput.text.Length > maxChars)
        {
            // Truncating counts as this click's outcome, so the other checks wait for the next
            // click.
            nameInput.text = nameInput.text.Substring(0, maxChars);
        }
        else if (Regex.IsMatch(nameInput.text, regexPattern, RegexOptions.IgnorePatternWhitespace | RegexOptions.CultureInvariant))
        {
            nameInput.text = Regex.Replace(nameInput.text, regexPattern, string.Empty, RegexOptions.IgnorePatternWhitespace | RegexOptions.CultureInvariant);
        }
        else if (nameInput.text == string.Empty)
        {
            text.text = "Your game's name cannot be blank".ToUpper();
            nameInput.image.color = Color.red;
        }
        else if (!Censor.ApproveText(nameInput.text))
        {
            text.text = "That word is improper, try again.".ToUpper();
            nameInput.image.color = Color.red;
        }
        else
        {
            // Resets any earlier error styling before the click goes through to the base handlers.
            nameInput.image.color = originalInputImageColor;
            text.text = originalSubtitle;
            base.DidClickButton(b);
        }
    }
}
