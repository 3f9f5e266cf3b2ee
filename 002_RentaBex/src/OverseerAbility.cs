/*
 * Replaces a target with an enemy card. Resolve burns the target at targetIndex when burnTarget is
 * set. It takes the last card of enemyID from the first hive deck, or creates one if the deck
 * holds none, then reveals it and adds it to this card's container.
 */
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
		Card target = targets[targetIndex];
		if (burnTarget)
		{
			target.Burn();
		}
		Card enemy = null;
		List<CardID> cards = Game.hiveDecks[0].cards;
		for (int i = cards.Count - 1; i >= 0; i--)
		{
			if (cards[i] == enemyID)
			{
				enemy = Game.hiveDecks[0].GetCard(i);
				break;
			}
		}
		if (!enemy)
		{
			enemy = Card.InstantiateByID(enemyID);
		}
		enemy.revealed = true;
		base.card.container.AddCard(enemy);
		base.Resolve(new Card[1] { target }, optionalParameter);
	}
}
