using UnityEngine;

/// <summary>
/// This card takes 1 damage whenever it's boat advances (into combat, or when retreating) or it or another Nortec troop in the same lane is retaliated against.
/// </summary>
public class BlightRatAbility : BaseDamageAbility
{	
	protected override bool OnTriggered(object data, Notification n)
    {
        if (this.card.revealed)
        {
            Card c = ((PhotonView)data).GetComponent<Card>();
            // Any Nortec troop in the notification counts; the filtering by lane is left to the
            // base class.
            if (c.type == CardType.NORTEC_TROOP)
            {
				return base.OnTriggered(data, n);
            }
        }
		return false;
    }
}
