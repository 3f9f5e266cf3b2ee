/*
 * On the master client, adds the chosen cards to the owner's deck and shuffles it. CanTarget
 * allows only cards costing 3 or less that pass the base check and carry at least one of
 * allowedTraits.
 */
using System;
using UnityEngine;

public class CommandAcquireAbility : TriggeredAbility 
{
	public int cardsAcquired;
	public ItemTrait[] allowedTraits = new ItemTrait[] { ItemTrait.ARMOR, ItemTrait.EQUIPMENT, ItemTrait.GRAFT, ItemTrait.INSTANT, ItemTrait.MEDICAL, ItemTrait.PSYCHOGENIC, ItemTrait.TECHNOLOGY, ItemTrait.WEAPON };

    public override void Resolve(Card[] targets, int optionalParameter)
    {
        if (PhotonNetwork.isMasterClient)
        {
            foreach (Card t in targets)
            {
                card.owner.deck.AddCard(t);
            }
            card.owner.deck.Shuffle(false);
        }
		base.Resolve (targets, optionalParameter);
		
		// Counted after resolving, and only on the client where the owner is the local player.
		if (card.owner.controller.IsMe) {
			cardsAcquired++;
		}
	}

	override protected bool OnTriggered (object data, Notification n)
	{
		return base.OnTriggered (data, n);
	}

	public override bool CanTarget(Card card) {
        if (card.cost > 3)
        {
            return false;
        }
		if ( !base.CanTarget(card) ) {
			return false;
		}
		ItemCard ic = card as ItemCard;
		foreach (ItemTrait t in allowedTraits) {
			if ( ic.traits.Contains(t) ) {
				return true;
			}
		}
		return false;
	}
}
