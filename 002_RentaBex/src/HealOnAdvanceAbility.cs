/*
 * Heals only when a CARD_ADVANCED notification names this card and the card is revealed; every
 * other notification is ignored.
 */
using UnityEngine;

public class HealOnAdvanceAbility : TriggeredHeal
{
	protected override bool OnTriggered(object data, Notification n)
    {
        if (!this.card.revealed)
        {
            return false;
        }

        if (n == Notification.CARD_ADVANCED)
        {
            Card c = ((PhotonView)data).GetComponent<Card>();
            if (c == this.card)
            {
				return base.OnTriggered(data, n);
            }
        }
        return false;
    }
}
