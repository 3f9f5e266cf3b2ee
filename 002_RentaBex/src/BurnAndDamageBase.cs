/*
 * Burns the second target, first burning its equipment when burnEquip is set, and then deals base
 * damage with that target as the only one passed on.
 */
using System.Collections.Generic;
using UnityEngine;

public class BurnAndDamageBase : BaseDamageAbility 
{
	public bool burnEquip;

	public BurnAndDamageBase()
	{
	}
	public override void Resolve(Card[] targets, int optionalParameter)
	{
		Card target = targets[1];
		if(burnEquip)
		{
			// A copy is iterated so that burning can change target.equipment without breaking the
			// loop.
			List<ItemCard> equipment = new List<ItemCard>(target.equipment);
			foreach(ItemCard card in equipment)
			{
				card.Burn();
			}
		}
		target.Burn();
		base.Resolve(new Card[]{target}, optionalParameter);
	}
}
