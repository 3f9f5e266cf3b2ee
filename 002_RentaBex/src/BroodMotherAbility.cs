/*
 * A revealed card records a troop reported by its trigger, then on resolve draws the top card of
 * hiveDecks[1] into its own container.
 */
using UnityEngine;

public class BroodMotherAbility : TriggeredAbility 
{
	Card cardKilled;
	public BroodMotherAbility()
	{
	}

	public override void Resolve(Card[] targets, int optionalParameter)
	{
		if(cardKilled && cardKilled.type == CardType.TROOP) 
		{
			Card t = Game.hiveDecks[1].GetTopCard();
			card.container.AddCard(t); 
			// Cleared so that a later resolve with no newly recorded troop adds no card.
			cardKilled = null;
		}
		base.Resolve(targets, optionalParameter);
	}

	protected override bool OnTriggered (object data, Notification n)
	{
		if(card.revealed)
		{
			// The notification data is a PhotonView, and the card on it is kept for Resolve.
			cardKilled = (data as PhotonView).GetComponent<Card>();
			// we only care about troopers
			if(cardKilled.type != CardType.TROOP) 
			{
				cardKilled = null;
				return false;
			}
			return base.OnTriggered(data, n);
		}
		return false;
	}
}
