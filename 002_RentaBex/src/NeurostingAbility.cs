/*
 * Brings a killed troop back on this card's side. OnTriggered stores the killed card only if this
 * card is revealed and the killed card is a TROOP. Resolve resurrects it, adds it to this card's
 * container (or the previous one when in limbo), re-equips the items it held, and resolves with it
 * before clearing the stored card.
 */
using System.Collections.Generic;
using UnityEngine;

public class NeurostingAbility : TriggeredAbility
{
	private Card cardKilled;

	public override void Resolve(Card[] targets, int optionalParameter)
	{
		List<Card> resurrected = new List<Card>();
		if (card && cardKilled && cardKilled.type == CardType.TROOP)
		{
			cardKilled.Ressurect();
			Troop troop = cardKilled as Troop;
			List<ItemCard> equipment = new List<ItemCard>(troop.equipment);
			CardContainer destination = ((card.container.type != ContainerType.LIMBO) ? card.container : card.previousContainer);
			destination.AddCard(troop);
			targets = new Card[1] { troop };
			foreach (ItemCard item in equipment)
			{
				troop.Equip(item);
			}
			resurrected.Add(troop);
			base.Resolve(resurrected.ToArray(), optionalParameter);
			cardKilled = null;
		}
	}

	protected override bool OnTriggered(object data, Notification n)
	{
		if (card.revealed)
		{
			cardKilled = (data as PhotonView).GetComponent<Card>();
			if (cardKilled.type != CardType.TROOP)
			{
				cardKilled = null;
				return false;
			}
			return base.OnTriggered(data, n);
		}
		return false;
	}
}
