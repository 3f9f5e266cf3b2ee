/*
 * Returns the chosen cards to their owners' hands on the master client, then ends browsing. The
 * proc fires only when the owner's trash holds at least one valid target: another card with the
 * same owner that passes the base rules.
 */
using UnityEngine;

public class ReclaimerAbility : TriggeredAbility {
    public override void Resolve(Card[] targets, int optionalParameter) {
        if (PhotonNetwork.isMasterClient) {
            foreach (Card c in targets)
                c.owner.hand.AddCard(c);
        }

        base.Resolve(targets, optionalParameter);

        GameController.instance.EndBrowsing();
    }

    protected override bool ProcHandler(ProcCtx ctx) {
        if (!card.owner)
            return false;

        foreach (Card c in card.owner.deck.trash) {
            if (CanTarget(c))
                return base.ProcHandler(ctx);
        }

        return false;
    }

    public override bool CanTarget(Card card) {
        if (card == this.card)
            return false;

        if(card.Owner != this.card.Owner)
            return false;

        return base.CanTarget(card);
    }
}
