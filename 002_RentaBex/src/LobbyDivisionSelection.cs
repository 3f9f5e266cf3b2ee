/*
 * Fills the lobby's division picker with a button for each division of the expansions the current
 * game allows, skipping divisions marked as duplicates. It overrides the base dialog's
 * `RefreshDivisions`, reusing its `buttonPrefab`, `buttonsHolder`, `divisionButtons`,
 * `selectedButtons` and `DidSelectDivision`. Unavailable divisions are disabled, except that in a
 * multiplayer game the local player's current division stays selectable and preselected. A final
 * button with no division is appended after all the others.
 */
using UnityEngine;
using System.Collections.Generic;
using Xenoshyft;

public class LobbyDivisionSelection : DivisionSelectionDialogBox {
    protected override void RefreshDivisions () {
        ClearButtons();

        List<Expansion> expList = ExpansionManager.AvailableExpansions();
        
        foreach (var exp in expList) {
            // skip expansions that aren't allowed
            if (!Game.instance.IsExpansionAllowed(exp)) {
                continue;
            }

            foreach (var div in exp.divisions) {
                // skip duplicate divisions
                if (div.IsDuplicateDivision) {
                    continue;
                }

                var btnDiv = Instantiate(buttonPrefab);
                btnDiv.GetComponent<RectTransform>().SetParent(buttonsHolder, false);
                btnDiv.division = div;

                btnDiv.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => {
                    DidSelectDivision(btnDiv);
                });

                divisionButtons.Add(btnDiv);

                // In multiplayer a division may be unavailable because the local player already
                // holds it. That button is marked selected and made the only entry in
                // `selectedButtons` rather than disabled. In solo play every unavailable division
                // is disabled.
                if (!div.IsAvailable) {
                    if (!Game.soloPlay) {
                        if (Game.DivisionForPlayer(Player.localPlayer) && Game.DivisionForPlayer(Player.localPlayer).id == div.id) {
                            btnDiv.selected = true;
                            selectedButtons.Clear();
                            selectedButtons.Add(btnDiv);
                        }
                        else {
                            btnDiv.interactable = false;
                        }
                    }
                    else {
                        btnDiv.interactable = false;
                    }
                }
            }
        }

        // filler
        var btn = Instantiate(buttonPrefab);
        btn.GetComponent<RectTransform>().SetParent(buttonsHolder, false);
        btn.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => {
            DidSelectDivision(btn);
        });
        divisionButtons.Add(btn);
    }
}
