using System.Collections.Generic;
using UnityEngine;

public class HavocAbility : TriggeredAbility
{
	public BuffAbility buff;

	public override void Resolve(Card[] targets, int optionalParameter)
	{
		// When the card is in limbo, the slot it came from is used instead.
		CardContainer cardContainer = ((card.container.type != ContainerType.LIMBO) ? card.container : card.previousContainer);
		List<Card> containerCards = new List<Card>(cardContainer.cards);
		// A fresh clone of the buff on every resolve; the field keeps the buff it was given.
		BuffAbility buffAbility = Object.Instantiate(buff);
		buffAbility.autoDestroy = true;
		buffAbility.card = card;
		buffAbility.Resolve(containerCards.ToArray(), optionalParameter);
		base.Resolve(containerCards.ToArray(), optionalParameter);
	}
}
