/*
 * Passes notices on to the damage trigger only when they concern the card wearing this item.
 */
using UnityEngine;

public class PandoraDmgTrigger : DmgOnTrigger {
    public override void Notify(Notification n, object data) {
        Card c = ((PhotonView)data).GetComponent<Card>();

        if (c == (card as ItemCard).equipee) {
            base.Notify(n, data);
        }
    }
}
