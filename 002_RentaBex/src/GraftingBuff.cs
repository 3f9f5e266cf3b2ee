using System;
using System.Linq;
using UnityEngine;

public class GraftingBuff : BuffAbility 
{
	public int bonus = 0;

	public GraftingBuff()
	{

	}
	public override void Resolve(Card[] targets, int optionalParameter)
	{
		// optional is either 1 or 0
		// if optional is 0, then give the attack
		// otherwise hp
		if(optionalParameter == 0)
		{
			powerBonus = bonus;
			hpBonus = 0;
		}
		else 
		{
			hpBonus = bonus;
			powerBonus = 0;
		}

		base.Resolve(targets, optionalParameter);
	}

	public override bool CanTarget(Card card)
	{
		if(card.type != CardType.TROOP)
		{
			return false;
		}
		Troop troop = card as Troop;
		// A troop is a valid target only if it wears an item with the graft trait.
		foreach(ItemCard item in troop.equipment) 
		{
			// look for grafting!
			if(item.traits.Contains(ItemTrait.GRAFT)) 
			{
				return base.CanTarget(card);
			}
		}
		return false;
	}
}
