/*
 * Holds ExpansionSelectionButton, a toggle tile for one expansion that fades a selection frame and
 * reports each toggle through OnToggleExpansion, and ExpansionSelectionDialog. On each enable, the
 * dialog rebuilds one tile for every available expansion except NONE and reports the selected ones
 * through SelectedExpansions. CreateGameDialog listens to the tile's toggle event, while this
 * dialog only reads the tiles' selected flags.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ExpansionSelectionButton : MonoBehaviour
{
    public Button button;

    public Image icon, backgroundImage;

    public Text buttonTitle;

    public Image selectionFrame;

    public delegate void ExpansionSelectionHandler(ExpansionSelectionButton button, Expansion expansion, bool state);

    public event ExpansionSelectionHandler OnToggleExpansion;

    private bool _selected = false;

    private Expansion expansion;

    void Awake()
    {
        button.onClick.AddListener(Toggle);
        button.navigation = new Navigation() { mode = Navigation.Mode.None };
    }

    void Toggle()
    {
        // The state is flipped before the event fires, so handlers receive the new state.
        selected = !selected;
        if (OnToggleExpansion != null)
        {
            OnToggleExpansion(this, expansion, selected);
        }
    }

    public bool selected
    {
        get { return _selected; }
        set
        {
            _selected = value;
            if (selectionFrame)
            {
                // Fades the frame over 0.3 s, ignoring the time scale.
                selectionFrame.CrossFadeAlpha(_selected ? 1 : 0, 0.3f, true);
            }
        }
    }

    public bool interactable
    {
        get { return GetComponent<Button>().interactable; }
        set { GetComponent<Button>().interactable = value; }
    }

    public Expansion Expansion
    {
        get { return expansion; }
        set
        {
            expansion = value;
            buttonTitle.text = expansion.title.ToUpper();
            backgroundImage.color = expansion.color;
            icon.sprite = expansion.coverArt;
            if (selectionFrame)
            {
                // A duration of 0 applies the alpha at once, so a newly assigned expansion shows
                // its current selection without any animation.
                selectionFrame.CrossFadeAlpha(_selected ? 1 : 0, 0, true);
                selectionFrame.color = expansion.color;
            }
        }
    }
}

public class ExpansionSelectionDialog : DialogBox
{
    public ExpansionSelectionButton buttonPrefab;

    public RectTransform buttonsHolder;

    private List<ExpansionSelectionButton> expansionButtons = new List<ExpansionSelectionButton>();

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        RefreshExpansions();
    }

    protected virtual void RefreshExpansions()
    {
        // Buttons from the previous enable are destroyed, so every opening starts with nothing
        // selected.
        ClearButtons();

        foreach (Expansion expansion in ExpansionManager.AvailableExpansions())
        {
            if (expansion.id == ExpansionID.NONE)
                continue;

            ExpansionSelectionButton expansionButton = GameObject.Instantiate<ExpansionSelectionButton>(buttonPrefab);
            expansionButton.transform.SetParent(buttonsHolder, false);
            expansionButton.Expansion = expansion;
            expansionButtons.Add(expansionButton);
        }
    }

    private void ClearButtons()
    {
        while (expansionButtons.Count > 0)
        {
            GameObject.Destroy(expansionButtons[0].gameObject);
            expansionButtons.RemoveAt(0);
        }
    }

    /// <summary>
    /// A new list is built on each read, in button order.
    /// </summary>
    public List<Expansion> SelectedExpansions
    {
        get
        {
            List<Expansion> selectedExpansions = new List<Expansion>();

            foreach (var button in expansionButtons)
            {
                if (button.selected)
                {
                    selectedExpansions.Add(button.Expansion);
                }
            }

            return selectedExpansions;
        }
    }
}
