/*
 * Deals damage to its targets, applied on the master client, when this card's owner plays an
 * instant card with the given trait. It can be played only in the combat phase. Notify reads the
 * card from a bare view for CARD_PLAYED, and from the first element of an argument array for other
 * notices.
 */
using UnityEngine;

public class OnTraitPlayedDamage : TriggeredAbility {
    public ItemTrait trait;
    public int damage = 2;

    public override void Resolve(Card[] targets, int optionalParameter) {
        if(PhotonNetwork.isMasterClient)
            foreach (Card c in targets)
                c.TakeDamage(card, damage);

        base.Resolve(targets, optionalParameter);
    }

    public override void Notify(Notification n, object data) {
        NortecCard c;

        if (n == Notification.CARD_PLAYED)
            c = (data as PhotonView).GetComponent<NortecCard>();
        else {
            object[] args = (object[])data;
            c = (args[0] as PhotonView).GetComponent<NortecCard>();
        }

        if (c && c.owner == card.owner && c.instant && c.traits.Contains(trait)) {
            OnTriggered(data, n);
        }
    }

    public override bool CanBePlayed {
        get {
            if (Game.currentPhase != GamePhase.COMBAT)
                return false;
            return base.CanBePlayed;
        }
    }
}
