/*
 * Triggers the inherited heal for cards with the given trait that come from this card's owner's
 * hand. For CARD_PLAYED it checks the card's previous container, or its alternate card's previous
 * container when the card itself has no container. For other notices, sent as an argument array,
 * it checks the card's current container.
 */
using UnityEngine;

public class OnTraitPlayedHeal : TriggeredHeal {
    public ItemTrait trait;

    public override void Notify(Notification n, object data) {
        NortecCard c;

        CardContainer container = null;

        if (n == Notification.CARD_PLAYED) {
            c = (data as PhotonView).GetComponent<NortecCard>();

            if (c) {
                container = c.previousContainer;

                if (!c.container && c.alternateCard) {
                    container = c.alternateCard.previousContainer;
                }
            }
        } else {
            object[] args = (object[])data;
            c = (args[0] as PhotonView).GetComponent<NortecCard>();

            if (c) {
                container = c.container;
            }
        }

        if (!container)
            return;

        if (container.type != ContainerType.HAND)
            return;

        if (container.owner == card.owner && c.traits.Contains(trait)) {
            OnTriggered(data, n);
        }
    }
}
