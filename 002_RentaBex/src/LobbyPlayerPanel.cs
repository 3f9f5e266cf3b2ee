/*
 * Draws one player slot in the multiplayer lobby, either an occupied slot or an empty one. Setting
 * `player` switches the visible controls by occupancy, by whether the player is the local one, and
 * by whether this client is the Photon master. It also shows the player's division through
 * `UpdateDivision`. The `open` setter only rewrites the name and slot-button texts.
 * `SelectDivision` opens the division dialog and routes the chosen division back through
 * `DivisionSelectHandler`, which subclasses override.
 */
using UnityEngine;
using UnityEngine.UI;
using TorsaNix.Foundation;
using System;

using Player = Xenoshyft.Player;

public class LobbyPlayerPanel : MonoBehaviour {
    public delegate void PlayerPanelHandler (LobbyPlayerPanel panel);

    /// <summary>
    /// Raised by `Toggle` with this panel; `OnInviteClick` is raised by `OnBtInviteClick`.
    /// </summary>
    public event PlayerPanelHandler Toggled;
    public event Action OnInviteClick;

    public Text nameLabel;
    public RectTransform divisionHolder;
    public Text divisionName;
    public Image divisionIcon;
    public Button muteButton;
    public Text muteButtonText;
    public Button reportButton;
    public Button kickButton;
    public Button slotButton;
    public Text slotButtonText;
    public Text readyLabel;
    public Button btInvite;

    public Sprite randomSprite;

    protected Player _player;
    protected bool _open;

    public void Toggle () {
        if (Toggled != null) {
            Toggled(this);
        }
    }

    public virtual void Kick () {
        _player.Kick();
    }

    public void Mute () {
        _player.muted = !_player.muted;
    }

    public void SelectDivision () {
        // Only the local player's own panel opens the dialog. The master client may always change
        // division, while other clients may change it only until they are ready.
        if (_player.IsMe && (  PhotonNetwork.isMasterClient  || (!PhotonNetwork.isMasterClient && !_player.ready)  ) ){
            var dl = Resources.Load<DivisionSelectionDialogBox>("UI/LobbyDivisionDialog");
            dl = Instantiate(dl);
            dl.DivisionSelected += DivisionSelectHandler;
            // Closing the dialog without a choice just dismisses it; no division is sent.
            dl.onClosed += () => {
                dl.Dismiss();
            };
        }
    }

    /// <summary>
    /// The first selected division is applied to this panel's Photon player. An empty list or a
    /// null first entry sends `CardID.NONE`, which clears the choice.
    /// </summary>
    protected virtual void DivisionSelectHandler(DivisionSelectionDialogBox box, System.Collections.Generic.List<Division> selectedDivisions) {
        if (selectedDivisions.Count > 0 && selectedDivisions[0]) {
            Game.SelectDivision(selectedDivisions[0].id, _player.photonPlayer);
        }
        else {
            Game.SelectDivision(CardID.NONE, _player.photonPlayer);
        }

        box.Dismiss();
    }

    public virtual Player player { 
        get { return _player; } 
        set {
            _player = value;

            // new player
            if (_player) {
                slotButton.gameObject.SetActive(false);
                btInvite.gameObject.SetActive(false);

                divisionHolder.gameObject.SetActive(true);

                // player division
                var d = Game.DivisionForPlayer(_player);
                UpdateDivision(d);

                nameLabel.text = _player.name;

                //if not master client and they are ready then show the label, or if player ready dont show for master client
                if (_player.ready && !_player.photonPlayer.isMasterClient)
                    readyLabel.gameObject.SetActive(true);
                else 
                    readyLabel.gameObject.SetActive(false);

                // The owner tag is appended after the name has been set, so it survives only until
                // the next name write.
                if (_player.photonPlayer.isMasterClient) {
                    nameLabel.text += " (Owner)";
                }

                if (_player.IsMe) {
                    muteButton.gameObject.SetActive(false);
                    reportButton.gameObject.SetActive(false);
                    kickButton.gameObject.SetActive(false);
                }
                else {
                    muteButton.gameObject.SetActive(true);
                    
                    if (_player.muted) {
                        muteButtonText.text = "UNMUTE";
                    }
                    else {
                        muteButtonText.text = "MUTE";
                    }

                    // can't kick players with client in room
                    if (PhotonNetwork.isNonMasterClientInRoom) {
                        kickButton.gameObject.SetActive(false);
                    }
                    else {
                        kickButton.gameObject.SetActive(true);
                    }
                }
            }
            // empty slot
            else {
                // Empty slot: only the master can open or close the slot or invite into it, and
                // per-player controls are hidden.
                if (PhotonNetwork.isMasterClient) {
                    slotButton.gameObject.SetActive(true);
                }
                else {
                    slotButton.gameObject.SetActive(false);
                }

                btInvite.gameObject.SetActive(PhotonNetwork.isMasterClient);

                divisionHolder.gameObject.SetActive(false);

                muteButton.gameObject.SetActive(false);
                reportButton.gameObject.SetActive(false);
                kickButton.gameObject.SetActive(false);

                readyLabel.gameObject.SetActive(false);
            }
        } 
    }

    /// <summary>
    /// Overwrites `nameLabel`, so setting this after `player` replaces the player's name shown
    /// there.
    /// </summary>
    public virtual bool open {
        get { return _open; }
        set {
            _open = value;

            if (_open) {
                nameLabel.text = "WAITING FOR PLAYER...";
                slotButtonText.text = "CLOSE SLOT";
            }
            else {
                nameLabel.text = "SLOT CLOSED";
                slotButtonText.text = "OPEN SLOT";
            }
        }
    }

    /// <summary>
    /// A null division shows "RANDOM" with `randomSprite`.
    /// </summary>
    protected void UpdateDivision(Division d) {
        if (d) {
            divisionName.text = d.title.ToUpper();
            divisionIcon.sprite = d.squareIcon;

            // Caps the best-fit text size at 20 for this one division; the cap is left in place
            // for later divisions.
            if (d.id == CardID.PSYCHOGENICS_LAB) {
                divisionName.resizeTextMaxSize = 20;
            }
        }
        else {
            divisionName.text = "RANDOM";
            divisionIcon.sprite = randomSprite;
        }
    }

    public void OnBtInviteClick() {
        if (OnInviteClick != null) {
            OnInviteClick();
        }
    }
}
