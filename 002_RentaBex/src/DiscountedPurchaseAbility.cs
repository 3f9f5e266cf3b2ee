/*
 * Lets the owner buy a card at a discount. CanTarget admits only cards from the current wave or
 * earlier, admits items only if they have an allowed trait, and requires the discounted price to
 * be affordable. Resolve applies the discount as the cost reduction and, on the master client,
 * requests the acquisition.
 */
using System;
using System.Linq;
using UnityEngine;

public class DiscountedPurchaseAbility : CostReductionAbility 
{
	public int discount = 1;
	public ItemTrait[] allowedTraits = new ItemTrait[0];
	public DiscountedPurchaseAbility()
	{
	}
	int Discount
	{
		get 
		{
			// -99 makes the discount equal to the current wave.
			return discount == -99 ? Game.wave : discount;
		}
	}

	public override bool CanBePlayed 
	{
		get {
			// Without an owner there is nobody to pay, so the ability cannot be played.
			if(!card.Owner)
			{
				return false;
			}
			return base.CanBePlayed;
		}
	}

	public override bool CanTarget(Card card) 
	{
		if(!base.CanTarget(card)) 
		{
			return false;
		}
		if(card.wave > Game.wave)
		{
			return false;
		}
		if(card.type == CardType.ITEM) 
		{
			bool found = false;
			// need to check item traits
			foreach(ItemTrait trait in allowedTraits)
			{
				if((card as ItemCard).traits.Contains(trait))
				{
					found = true;
					break;
				}
			}
			if(!found)
			{
				return false;
			}
		}

		// make sure we have money for the card
		int cost = Mathf.Max(card.cost - Discount, 0);
		if(this.card.Owner.Xenosathem < cost)
		{
			return false;
		}
		return true;
	}

	public override void Resolve(Card[] targets, int optionalParameter) 
	{
		Card target = targets[0];
		costReduction = Discount;
		base.Resolve(targets, optionalParameter);
		if(PhotonNetwork.isMasterClient) 
		{
			Game.instance.AcquireCardRequest(target as NortecCard, card.Owner, false);
		}
	}
}
