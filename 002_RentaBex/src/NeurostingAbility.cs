using System.Collections.Generic;
using UnityEngine;

public class NeurostingAbility : TriggeredAbility
{
	private Card cardKilled;

	public override void Resolve(Card[] targets, int optionalParameter)
	{
		List<Card> list = new List<Card>();
		// Does nothing unless a troop kill was recorded by OnTriggered.
		if ((bool)card && (bool)cardKilled && cardKilled.type == CardType.TROOP)
		{
			cardKilled.Ressurect();
			Troop troop = cardKilled as Troop;
			// The equipment list is copied before resurrection so the items can be put back on
			// afterwards.
			List<ItemCard> list2 = new List<ItemCard>(troop.equipment);
			CardContainer cardContainer = ((card.container.type != ContainerType.LIMBO) ? card.container : card.previousContainer);
			cardContainer.AddCard(troop);
			targets = new Card[1] { troop };
			foreach (ItemCard item in list2)
			{
				troop.Equip(item);
			}
			list.Add(troop);
			base.Resolve(list.ToArray(), optionalParameter);
			// Cleared so the same kill is not brought back twice.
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
