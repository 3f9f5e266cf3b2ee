/*
 * A dialog for picking one division, or up to four when multipleDivisions is set, from all
 * available expansions. Each enable rebuilds the division buttons and disables the first dialog
 * button until something is selected. Choices are kept in click order, and the oldest one is
 * dropped once the limit is passed. Clicking a dialog button runs the base click handler and then
 * raises DivisionSelected with the chosen divisions.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class DivisionSelectionDialogBox : DialogBox
{
    public DivisionSelectionButton buttonPrefab;

    public Transform buttonsHolder;

    public bool multipleDivisions = false;

    protected List<DivisionSelectionButton> selectedButtons = new List<DivisionSelectionButton>();

    protected List<DivisionSelectionButton> divisionButtons = new List<DivisionSelectionButton>();

    protected int maxDivisions
    {
        get { return multipleDivisions ? 4 : 1; }
    }

    public delegate void DivisionSelectHandler(DivisionSelectionDialogBox box, List<Division> selectedDivisions);

    public event DivisionSelectHandler DivisionSelected;

    protected override void OnEnable()
    {
        base.OnEnable();
        RefreshDivisions();
        // buttons[0] stays disabled until DidSelectDivision sees at least one selection.
        buttons[0].interactable = false;
    }

    /// <summary>
    /// Buttons are rebuilt each time the box is enabled. ClearButtons also clears the
    /// selectedButtons list, so no destroyed button stays selected.
    /// </summary>
    protected virtual void RefreshDivisions()
    {
        ClearButtons();

        foreach (Expansion expansion in ExpansionManager.AvailableExpansions())
        {
            foreach (Division division in expansion.divisions)
            {
                DivisionSelectionButton button = GameObject.Instantiate<DivisionSelectionButton>(buttonPrefab);
                button.GetComponent<RectTransform>().SetParent(buttonsHolder, false);
                button.division = division;
                // This listener is added after the Toggle listener that the button added in its
                // own Awake, so selected already shows the new state when DidSelectDivision runs.
                button.GetComponent<Button>().onClick.AddListener(() =>
                {
                    DidSelectDivision(button);
                });
                divisionButtons.Add(button);
            }
        }
    }

    protected void ClearButtons()
    {
        while (divisionButtons.Count > 0)
        {
            GameObject.Destroy(divisionButtons[0].gameObject);
            divisionButtons.RemoveAt(0);
        }
        selectedButtons.Clear();
    }

    /// <summary>
    /// With a limit of 1: selecting A gives [A]; then selecting B gives [A, B], which is over the
    /// limit, so A is deselected and [B] remains. Setting selected directly does not fire onClick,
    /// so DidSelectDivision does not run again.
    /// </summary>
    protected void DidSelectDivision(DivisionSelectionButton button)
    {
        if (button.selected)
        {
            selectedButtons.Add(button);
            if (selectedButtons.Count > maxDivisions)
            {
                DivisionSelectionButton buttonToDeselect = selectedButtons[0];
                buttonToDeselect.selected = false;
                selectedButtons.RemoveAt(0);
            }
        }
        else
        {
            selectedButtons.Remove(button);
        }

        buttons[0].interactable = selectedButtons.Count > 0;
    }

    protected override void DidClickButton(Button b)
    {
        // Each button in the buttons list leads here, so any of them, not only the first, raises
        // DivisionSelected after the base handlers.
        base.DidClickButton(b);
        SelectDivision();
    }

    public void SelectDivision()
    {
        // Guards against a click with nothing selected, which the disabled first button is meant
        // to prevent.
        if (selectedButtons.Count <= 0)
        {
            Debug.LogError("DivisionSelectionDialog bugged!");
            return;
        }

        if (DivisionSelected != null)
        {
            List<Division> selectedDivisions = new List<Division>();

            foreach (DivisionSelectionButton selectedButton in selectedButtons)
            {
                selectedDivisions.Add(selectedButton.division);
            }
            DivisionSelected(this, selectedDivisions);
        }
    }
}
