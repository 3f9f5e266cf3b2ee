/*
 * Sends the damage prevention to the equipee of this item, ignoring the given targets.
 */
using UnityEngine;
using System.Collections.Generic;

public class EquipDmgPrevention : DamagePrevention 
{
	public EquipDmgPrevention()
	{
	}

	public override void Resolve(Card[] targets, int optionalParameter)
	{
		ItemCard item = card as ItemCard;
		List<Card> cards = new List<Card>();
		cards.Add(item.equipee);
		base.Resolve(cards.ToArray(), optionalParameter);
	}
}
