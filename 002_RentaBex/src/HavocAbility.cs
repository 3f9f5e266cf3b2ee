using System.Collections.Generic;
using UnityEngine;

public class HavocAbility : TriggeredAbility
{
	public BuffAbility buff;

	public override void Resolve(Card[] targets, int optionalParameter)
	{
		// When the card is in limbo, the slot it came from is used instead.
		CardContainer cardContainer = ((card.container.type != ContainerType.LIMBO) ? card.container : card.previousContainer);
		List<Card> list = new List<Card>(cardContainer.cards);
		// Replaces the field with a clone on every resolve, so the next resolve clones that clone.
		buff = Object.Instantiate(buff);
		buff.autoDestroy = true;
		buff.card = card;
		buff.Resolve(list.ToArray(), optionalParameter);
		base.Resolve(list.ToArray(), optionalParameter);
	}
}
