/*
 * Shows one division's summary panel: icon, upper-case title, the controller's name or "AI", and a
 * ready check mark polled every physics step. Assigning Division fills the labels and rewires the
 * panel button. A click is then routed to the targeting ability, to a division rotation in solo
 * play, or to an options panel whose hand, mute and kick buttons each close it again.
 */
using UnityEngine;
using UnityEngine.UI;
using Xenoshyft;

public class DivisionPanel : MonoBehaviour {

    protected Division division;

    public GameObject optionsPanel;
    public Button btKick;
    public Image divisionIcon;
    public Image checkMark;
    public Text playerNameLabel;
    public Text divisionNameLabel;
    public Text btMuteLabel;

    /// <summary>
    /// The mark shows only when the division, its controller and the controller's ready flag are
    /// all set.
    /// </summary>
    private void FixedUpdate() {
        if(division && division.controller && division.controller.ready) {
            checkMark.enabled = true;
        } else {
            checkMark.enabled = false;
        }
    }

    public Division Division {
        get {
            return division;
        }
        set {
            division = value;
            // value must be non-null here. With no controller, only the name label changes; the
            // mute label and kick button keep their previous state.
            divisionIcon.sprite = division.smallArt;
            divisionNameLabel.text = division.title.ToUpper();
            if(division.controller) {
                playerNameLabel.text = division.controller.name;
                btMuteLabel.text = division.controller.muted ? "UNMUTE" : "MUTE";
                btKick.gameObject.SetActive(PhotonNetwork.isMasterClient);
            } else {
                playerNameLabel.text = "AI";
            }
            if(value.id == CardID.PSYCHOGENICS_LAB) {
                // Only this division gets the 10–13 font bounds; other divisions keep whatever
                // bounds the label already had.
                this.divisionNameLabel.resizeTextMinSize = 10;
                this.divisionNameLabel.resizeTextMaxSize = 13;
            }
            // Clearing listeners first keeps repeated assignments from stacking several
            // DidClickPanel calls on one click.
            GetComponent<Button>().onClick.RemoveAllListeners();
            GetComponent<Button>().onClick.AddListener(new UnityEngine.Events.UnityAction(DidClickPanel));
        }
    }

    void DidClickPanel() {
        // While a target is being chosen, a DIVISION target type selects this division; otherwise
        // a DECK target container opens its deck; anything else does nothing.
        if(GameController.targetingAbility) {
            if(GameController.targetingAbility.targetTypes.Contains(CardType.DIVISION))
                GameController.DidSelectDivision(division);
            else if(GameController.targetingAbility.targetContainers.Contains(ContainerType.DECK)) {
                GameController.instance.ViewCardContainer(division.deck, true);
            }
        } else {
            if(Game.soloPlay) {
                GameController.instance.RotateDivisions(division, 0.75f);
            } else {
                // In multiplayer the options toggle only for divisions controlled by another
                // player; AI divisions and the local player's own are ignored.
                if(!division.controller || division.controller == Xenoshyft.Player.localPlayer)
                    return;
                optionsPanel.gameObject.SetActive(!optionsPanel.activeInHierarchy);
            }
        }
    }

    public void DidClickHand() {
        GameController.ShowHand(division);
        optionsPanel.gameObject.SetActive(false);
    }

    public void DidClickMute() {
        division.controller.muted = !division.controller.muted;
        btMuteLabel.text = division.controller.muted ? "UNMUTE" : "MUTE";
        optionsPanel.gameObject.SetActive(false);
    }

    public void DidClickKick() {
        if(PhotonNetwork.isMasterClient) {
            division.controller.Kick();
            optionsPanel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// This only turns the kick button on when the local player becomes master.
    /// </summary>
    void OnMasterClientSwitched(PhotonPlayer newMasterClient) {
        if(newMasterClient == Xenoshyft.Player.localPlayer.photonPlayer)
            btKick.gameObject.SetActive(true);
    }

}
