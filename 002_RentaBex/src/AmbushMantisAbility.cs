/*
 * Fires the damage trigger only for a CARD_ADVANCED notification about this card while it is
 * revealed; the data is a PhotonView whose Card component is compared with this card.
 */
using UnityEngine;

public class AmbushMantisAbility : TriggeredDamageAbility
{
	protected override bool OnTriggered(object data, Notification n)
    {
        if (card.revealed && n == Notification.CARD_ADVANCED)
        {
            Card c = ((PhotonView)data).GetComponent<Card>();
			
            if (c == card)
            {
				return base.OnTriggered(data, n);
            }
        }
        return false;
    }
}
