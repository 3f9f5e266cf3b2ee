using System.Collections.Generic;
using UnityEngine;

public class OverseerAbility : TriggeredAbility
{
	public CardID enemyID = CardID.GATHERER;

	[Tooltip("1 for Overseer, 0 for Death Skitter Matriarch")]
	public int targetIndex = 1;

	public bool burnTarget = true;

	public override void Resolve(Card[] targets, int optionalParameter)
	{
		Card card = targets[targetIndex];
		if (burnTarget)
		{
			card.Burn();
		}
		Card card2 = null;
		List<CardID> cards = Game.hiveDecks[0].cards;
		// Scans backward and takes the last matching entry in the first hive deck; if none is
		// found, a new card is made.
		for (int num = cards.Count - 1; num >= 0; num--)
		{
			if (cards[num] == enemyID)
			{
				card2 = Game.hiveDecks[0].GetCard(num);
				break;
			}
		}
		if (!card2)
		{
			card2 = Card.InstantiateByID(enemyID);
		}
		card2.revealed = true;
		base.card.container.AddCard(card2);
		base.Resolve(new Card[1] { card }, optionalParameter);
	}
}
