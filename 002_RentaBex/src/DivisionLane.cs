/*
 * Runs one division's battle lane: a hive container filled face down from the current wave's hive
 * deck, and an ordered list of troop slots whose front cards are searched, shifted forward and
 * counted. The nested State snapshots the hive lane and every slot so a lane can be compared or
 * restored through LoadState. Awake wires each slot back to this lane before Start subscribes to
 * notifications, and Notify relies on that link to count troop kills. Enemy kills are counted
 * through the hive container's own lane link. Both counters are cleared when a round ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xenoshyft;

public class DivisionLane : Photon.MonoBehaviour, IEventListener {

    /// <summary>
    /// Slot snapshots are stored in nortecSlots order, so index i in a State always matches slot i
    /// of the lane it was taken from.
    /// </summary>
    [System.Serializable]
    public class State : System.IEquatable<DivisionLane.State> {
        public CardContainer.State hiveLane; 
        public List<CardContainer.State> nortecSlots;

        public State(DivisionLane lane) {
            this.hiveLane = new CardContainer.State(lane.hiveLane);
            this.nortecSlots = new List<CardContainer.State>();
            foreach(LaneSlot slot in lane.nortecSlots)
                this.nortecSlots.Add(new CardContainer.State(slot));
        }

        /// <summary>
        /// Returns false for null. It then compares the hive lane and the slot list in order,
        /// logging which part differed first.
        /// </summary>
        public bool Equals(DivisionLane.State other) {
            if(other == null)
                return false;
            if(!hiveLane.Equals(other.hiveLane)) {
                Debug.LogError("hiveLane");
                return false;
            }
            // SequenceEqual also fails when the slot counts differ, or when the same states appear
            // in another order.
            if(!System.Linq.Enumerable.SequenceEqual(nortecSlots, other.nortecSlots)) {
                Debug.LogError("nortecSlots");
                return false;
            }
            return true;
        }
    }

    protected Division division;

    public CardContainer deck;
    public CardContainer hiveLane;
    public List<LaneSlot> nortecSlots = new List<LaneSlot>();
    public DivisionPanel divisionPanel;

    public int troopsKilledThisRound;
    public int enemiesKilledThisRound;

    /// <summary>
    /// Indexes the snapshot by this lane's slot count, so the snapshot needs at least that many
    /// entries; any extra entries are ignored. Slots are restored before the hive lane.
    /// </summary>
    public void LoadState(DivisionLane.State s, bool instantiate = true) {
        for(int i = 0; i < nortecSlots.Count; i++) {
            nortecSlots[i].LoadState(s.nortecSlots[i], instantiate);
        }
        hiveLane.LoadState(s.hiveLane, instantiate);
    }

    void Awake() {
        // Sets the back-reference that Notify checks (slot.lane == this), so a dead troop counts
        // only for the lane that held it.
        foreach(LaneSlot slot in nortecSlots) {
            slot.lane = this;
        }
    }

    void Start() {
        // Registered here and removed all together in OnDestroy, so this listener lives exactly as
        // long as the component.
        NotificationCenter.AddListener(this, Notification.ROUND_ENDED);
        NotificationCenter.AddListener(this, Notification.CARD_KILLED);
        NotificationCenter.AddListener(this, Notification.FIGHT_ROUND_ENDED);
    }

    void OnDestroy() {
        NotificationCenter.RemoveListener(this);
    }

    //LLena la cola de las hives como es debido.
    public void FillHiveLane(float delay = 0) {
        //Toma el mazo de cartas de la oleada actual que es Game.wave
        CardIDContainer hiveDeck = Game.hiveDecks[Game.wave - 1];
        // Game.wave is 1-based here: wave 1 reads hiveDecks[0]. Four cards are drawn, each face
        // down and staggered by 0.1 s; with delay 0.5 they start at 0.5, 0.6, 0.7 and 0.8 s.
        for(int i = 0; i < 4; i++) {
            Card hiveCard = hiveDeck.GetTopCard();
            hiveCard.revealed = false;
            hiveCard.view.AddDelay(i * 0.1f + delay);
            hiveCard.Play(hiveLane);
        }
    }

    /// <summary>
    /// Only cards in troop slots are handed to this lane's division; hive cards keep their owner.
    /// </summary>
    public void ReassignOwner() {
        foreach(CardContainer c in nortecSlots) {
            foreach(Card card in c.cards) {
                card.Owner = division;
            }
        }
    }

    public IEnumerator Reveal(int slot = 0) {
        Card enemy = hiveLane[slot];
        yield return StartCoroutine(enemy.Reveal(true, true));
    }

    public Card NextTroop(Card c = null, bool reverse = false, bool withLowestHP = false) {
        // Ignores c and scans the front card of each slot. Empty slots are skipped, and the strict
        // < keeps the first card found on a tie, so reverse picks the rearmost of equal-HP troops.
        // Returns null when every slot is empty.
        if(withLowestHP) {
            int lowestHealth = int.MaxValue;
            Card lowestCard = null;
            for(int j = (!reverse ? 0 : (this.nortecSlots.Count - 1)); (!reverse ? j < this.nortecSlots.Count : j >= 0); j += (!reverse ? 1 : -1)) {
                Card frontCard = this.nortecSlots[j][0];
                if(frontCard && frontCard.currentHP < lowestHealth) {
                    lowestHealth = frontCard.currentHP;
                    lowestCard = frontCard;
                }
            }
            return lowestCard;
        } else if(!reverse) {
            // Finds the slot whose front card is c, then returns the next occupied front card
            // after it. A null c, or a c not found in any slot, starts the search at slot 0.
            // Example: fronts [A, empty, B, C] with c = A gives B; c = C finds nothing after slot
            // 3 and yields no troop.
            int j = 0;
            Card frontCard = this.nortecSlots[j][0];
            if(c == null)
                frontCard = null;
            while(frontCard != c) {
                j++;
                if(j >= this.nortecSlots.Count) {
                    j = -1;
                    break;
                }
                frontCard = this.nortecSlots[j][0];
            }
            frontCard = null;
            if(c == null) {
                j = -1;
            }
            for(int k = j + 1; k < this.nortecSlots.Count; k++) {
                frontCard = this.nortecSlots[k][0];
                if(frontCard)
                    break;
            }
            return frontCard;
        } else { 
            // Mirror of the forward case: it needs at least four slots and treats index 3 as the
            // last one. With a null or unfound c, j becomes 4, so the search covers slots 3 down
            // to 0.
            int j = 3;
            Card frontCard = this.nortecSlots[j][0];
            if(c == null)
                frontCard = null;
            while(frontCard != c) {
                j--;
                if(j < 0) {
                    j = 4;
                    break;
                }
                frontCard = this.nortecSlots[j][0];
            }
            frontCard = null;
            if(c == null) {
                j = 4;
            }
            for(int k = j - 1; k >= 0; k--) {
                frontCard = this.nortecSlots[k][0];
                if(frontCard)
                    break;
            }
            return frontCard;
        }
    }

    /// <summary>
    /// The hive advance runs locally, then the arrange runs on every client. After that, each pass
    /// shifts slot i+1 onto slot i for slots 0 to 3 and announces every troop that moves. The loop
    /// repeats while slot 0 has no front card and the previous pass still saw a troop, with 0.5 s
    /// between passes.
    /// </summary>
    public IEnumerator Advancement() {
        (this.hiveLane as HiveContainer).AdvanceCards();
        photonView.RPC("RPC_ArrangeHive", PhotonTargets.All);
        bool anyTroop = true;
        while(!this.nortecSlots[0][0] && anyTroop) {
            anyTroop = false;
            for(int i = 0, c = 3; i < c; i++) {
                if(nortecSlots[i + 1 ][0]) {
                    anyTroop = true;
                    NotificationCenter.NetAnnounce(Notification.CARD_ADVANCED, nortecSlots[i + 1][0]);
                }
                LaneSlot newer = this.nortecSlots[i + 1];
                newer.ShiftTo(this.nortecSlots[i]);
                
            }
            yield return new WaitForSeconds(0.5f);
        }
        yield return new WaitForSeconds(0.5f);
    }

    /// <summary>
    /// Sent with PhotonTargets.All, so it also runs on the client that called Advancement.
    /// </summary>
    [PunRPC]
    void RPC_ArrangeHive()
    {
        (hiveLane as HiveContainer).ResetAdvancement();
        hiveLane.view.ArrangeCards();
        nortecSlots[0].view.ArrangeCards();
    }

    public void ToggleDivisionPanel(bool on) {
        divisionPanel.gameObject.SetActive(on);
    }

    public Division Division {
        get { return division; }
        // divisionPanel must be assigned before this is set, because the panel's setter reads the
        // new division at once.
        set {
            division = value;
            divisionPanel.Division = division;
        }
    }

    /// <summary>
    /// Checks troop slots only; the hive lane does not count. A lane with no slots reports true.
    /// </summary>
    public bool IsEmpty {
        get {
            foreach(var slot in nortecSlots) {
                if(slot.Count != 0)
                    return false;
            }
            return true;
        }
    }

    /// <summary>
    /// data is expected to be a PhotonView carrying the Card. The code looks at the card's current
    /// container and falls back to previousContainer, so a card that has already left its slot or
    /// hive still counts for this lane.
    /// </summary>
    public void Notify(Notification n, object data) {
        if(n == Notification.ROUND_ENDED) {
            troopsKilledThisRound = enemiesKilledThisRound = 0;
        } else if(n == Notification.CARD_BURNED || n == Notification.CARD_KILLED) {
            try {
                var card = ((PhotonView)data).GetComponent<Card>();
                if(!card)
                    return;
                if(card.type == CardType.TROOP) {
                    var slot = card.container as LaneSlot;
                    if(!slot)
                        slot = card.previousContainer as LaneSlot;
                    if(slot && slot.lane == this) {
                        troopsKilledThisRound++;
                    }
                }
                if(card.type == CardType.HIVE) {

                    var hiveCon = card.container as HiveContainer;
                    if(!hiveCon)
                        hiveCon = card.previousContainer as HiveContainer;
                    if(hiveCon && hiveCon.lane == this) {
                        enemiesKilledThisRound++;
                    }
                }
            } catch(System.Exception ex) {
                Debug.LogException(ex);
            }
        }
    }

}
