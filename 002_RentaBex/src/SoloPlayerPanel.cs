/*
 * Adapts the lobby player slot for solo play, where a slot holds a division rather than a remote
 * player. Assigning a player only stores it. Opening or closing the slot switches between "ADD
 * DIVISION" and kick controls, and kicking closes the slot and removes its division from the game.
 * A chosen division is sent for the local player and stored in this slot.
 */
using UnityEngine;
using UnityEngine.UI;
using Xenoshyft;

public class SoloPlayerPanel : LobbyPlayerPanel {
    protected Division division;

    /// <summary>
    /// Solo slots start empty, with every per-player control hidden.
    /// </summary>
    void Awake () {
        muteButton.gameObject.SetActive(false);
        reportButton.gameObject.SetActive(false);
        kickButton.gameObject.SetActive(false);
        readyLabel.gameObject.SetActive(false);
        divisionHolder.gameObject.SetActive(false);
        nameLabel.text = string.Empty;
    }

    public override Player player { 
        get { return _player; }
        set {
            _player = value;
        } 
    }

    /// <summary>
    /// Closes the slot and, when one is held, removes its division from the game.
    /// </summary>
    public override void Kick () {
        open = false;

        if (division) {
            division.RemoveFromGame();
        }
    }

    /// <summary>
    /// Any division already held is removed before the new one is applied. An empty choice leaves
    /// the slot without a division. The choice is always sent for the local player.
    /// </summary>
    protected override void DivisionSelectHandler(DivisionSelectionDialogBox box, System.Collections.Generic.List<Division> selectedDivisions) {
        if (division) {
            division.RemoveFromGame();
        }

        division = null;

        if (selectedDivisions.Count > 0 && selectedDivisions[0]) {
            Game.SelectDivision(selectedDivisions[0].id, Player.localPlayer.photonPlayer);
            this.Division = selectedDivisions[0];
        }

        box.Dismiss();
    }

    public override bool open {
        get { return _open; }
        set {
            _open = value;

            if (_open) {
                divisionHolder.gameObject.SetActive(true);
                slotButtonText.text = "CLOSE SLOT";
                slotButton.gameObject.SetActive(false);
                kickButton.gameObject.SetActive(true);
            } else {
                slotButtonText.text = "ADD DIVISION";
                divisionHolder.gameObject.SetActive(false);
                slotButton.gameObject.SetActive(true);
                kickButton.gameObject.SetActive(false);
            }
            
        }
    }

    /// <summary>
    /// Always shows the division area. A null value displays "RANDOM".
    /// </summary>
    public Division Division {
        get { return division; }
        set {
            division = value;
            divisionHolder.gameObject.SetActive(true);

            UpdateDivision(division);
        }
    }
}
