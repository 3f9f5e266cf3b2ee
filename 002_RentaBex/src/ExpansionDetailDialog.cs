/*
 * A detail panel for one expansion. Setting Expansion fills in the cover art, the title, the
 * description with a contents summary, and the unlock button's label and state, showing the price
 * or "UNLOCKED". FixedUpdate keeps the unlock button disabled until ExpansionManager is
 * initialized and then enables it for expansions that are still locked. Close hides the panel and
 * raises OnClose only if it was active.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using ExtensionMethods;

public class ExpansionDetailDialog : MonoBehaviour
{
    public Image expansionCoverArt;

    public Text title, description;

    public Button unlockButton;

    public Text unlockButtonText;

    public ScrollRect scrollRect;

    private Expansion expansion;

    public bool isOpen
    {
        get { return gameObject.activeSelf; }
    }

    public event System.Action OnClose;

    void OnEnable()
    {
        // A vertical normalized position of 1 is the top, so each opening starts scrolled to the
        // start of the description.
        scrollRect.verticalNormalizedPosition = 1;
    }

    public void Close()
    {
        if (isOpen)
        {
            gameObject.SetActive(false);

            if (OnClose != null)
                OnClose();
        }
    }

    void FixedUpdate()
    {
        if (!ExpansionManager.Initialized)
        {
            unlockButton.interactable = false;
        }
        else
        {
            // This only ever enables the button; for an unlocked expansion, the disabled state set
            // by the Expansion setter stays in place.
            if (!expansion.Unlocked)
            {
                unlockButton.interactable = true;
            }
        }
    }

    public Expansion Expansion
    {
        get { return expansion; }
        set
        {
            expansion = value;
            expansionCoverArt.sprite = expansion.largeCoverArt;
            title.text = expansion.title.ToUpper();
            description.text = expansion.description;
            description.text += "\n\n<b>CONTAINS:</b>\n\n";
            description.text += "<color=" + Color.white.ToHex() + ">" + ContentsString() + "</color>";

            if (expansion.Unlocked)
            {
                unlockButton.interactable = false;
                unlockButtonText.text = "UNLOCKED";
            }
            else
            {
                unlockButton.interactable = true;
                unlockButtonText.text = expansion.Price;
            }
        }
    }

    /// <summary>
    /// For example, 2 divisions, 1 item card, no troops, hive waves of 3, 3 and 2 and bosses of 1,
    /// 0 and 1 give "2 DIVISION CARDS", "1 ITEM CARD" and "10 HIVE CARDS" on separate lines. A
    /// newline is added only when text already exists, and an expansion with no contents yields an
    /// empty string.
    /// </summary>
    string ContentsString()
    {
        string fullString = string.Empty;

        if (expansion.divisions.Length > 0)
        {
            fullString += expansion.divisions.Length.ToString() + " DIVISION CARD" + (expansion.divisions.Length == 1 ? string.Empty : "S");
        }

        if (expansion.itemCards.Length > 0)
        {
            if (fullString.Length > 0)
                fullString += "\n";

            fullString += expansion.itemCards.Length.ToString() + " ITEM CARD" + (expansion.itemCards.Length == 1 ? string.Empty : "S");
        }

        if (expansion.troopCards.Length > 0)
        {
            if (fullString.Length > 0)
                fullString += "\n";

            fullString += expansion.troopCards.Length.ToString() + " TROOP CARD" + (expansion.troopCards.Length == 1 ? string.Empty : "S");
        }

        int hiveCount = expansion.hiveWave1.Length + expansion.hiveWave2.Length + expansion.hiveWave3.Length +
            expansion.bossesWave1.Length + expansion.bossesWave2.Length + expansion.bossesWave3.Length;

        if (hiveCount > 0)
        {
            if (fullString.Length > 0)
                fullString += "\n";

            fullString += hiveCount.ToString() + " HIVE CARD" + (hiveCount == 1 ? string.Empty : "S");
        }
        return fullString;
    }
}
