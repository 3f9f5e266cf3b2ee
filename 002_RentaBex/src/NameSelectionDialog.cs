/*
 * Lets the local player set a callsign within `maxChars` characters that contain only word
 * characters, underscores and spaces, and that `Censor` accepts. Each click is checked in order.
 * Checks that can repair the text do so and wait for another click, while checks that cannot turn
 * the field red and explain why in the subtitle. Only a name that passes every check is saved to
 * `Player.LocalPlayerName` and the click is passed to the base dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using Xenoshyft;

public class NameSelectionDialog : DialogBox {
    public InputField nameInput;
    public Text subTitle;
    public int maxChars;

    Color originalInputImageColor;
    string originalSubtitle;

    /// <summary>
    /// Records the field colour and subtitle that error states later restore.
    /// </summary>
    protected override void Awake () {
        base.Awake();
        originalInputImageColor = nameInput.image.color;
        originalSubtitle = subTitle.text;

        nameInput.characterLimit = maxChars;
    }

    /// <summary>
    /// Pre-fills the field with the current name each time the dialog is shown, when one exists.
    /// </summary>
    protected override void OnEnable () {
        base.OnEnable();
        string localName = Player.LocalPlayerName;
        if (localName != null)
            nameInput.text = localName;
    }

    /// <summary>
    /// Clears any error look so the next opening starts normal.
    /// </summary>
    protected override void OnDisable () {
        nameInput.image.color = originalInputImageColor;
        subTitle.text = originalSubtitle;
        base.OnDisable();
    }

    protected override void DidClickButton (Button b) {
        string error = "[^\\w_ ]";

        // Each early return leaves the dialog open. Trimming and stripping change the text
        // silently, so the player sees the result and must click again. For example, "Ace!!"
        // becomes "Ace" on the first click and is accepted on the second.
        if (nameInput.text.Length > maxChars) {
            nameInput.text = nameInput.text.Substring(0, maxChars);
            return;
        }

        if (Regex.IsMatch(nameInput.text, error, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)) {
            nameInput.text = Regex.Replace(nameInput.text, error, string.Empty, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            return;
        }

        // An empty name can come straight from the input or from stripping, for example "!!!"
        // stripped to nothing.
        if (nameInput.text == string.Empty) {
            subTitle.text = "Your Callsign cannot be blank".ToUpper();
            nameInput.image.color = Color.red;
            return;
        }

        if (!Censor.ApproveText(nameInput.text)) {
            subTitle.text = "That word is improper, try again.".ToUpper();
            nameInput.image.color = Color.red;
            return;
        }

        Player.LocalPlayerName = nameInput.text;
        nameInput.image.color = originalInputImageColor;
        subTitle.text = originalSubtitle;

        base.DidClickButton(b);
    }
}
