using System.Collections.Generic;
using UnityEngine;

public class ReverseLaneAbility : TriggeredDamageAbility
{
    public override void Resolve(Card[] targets, int optionalParameter)
	{
		if (PhotonNetwork.isMasterClient)
		{
			HiveContainer hiveContainer = base.card.container as HiveContainer;
			if (!hiveContainer)
			{
				hiveContainer = base.card.previousContainer as HiveContainer;
			}
			DivisionLane lane = hiveContainer.lane;
			// All four slots are emptied before any are refilled, so cards are not moved twice.
			List<Card> cardsAndRemove = GetCardsAndRemove(lane.nortecSlots[0]);
			List<Card> cardsAndRemove2 = GetCardsAndRemove(lane.nortecSlots[1]);
			List<Card> cardsAndRemove3 = GetCardsAndRemove(lane.nortecSlots[2]);
			List<Card> cardsAndRemove4 = GetCardsAndRemove(lane.nortecSlots[3]);
			// Slot contents are mirrored: 0 and 3 swap, and 1 and 2 swap.
			AddCards(lane.nortecSlots[0], cardsAndRemove4);
			AddCards(lane.nortecSlots[1], cardsAndRemove3);
			AddCards(lane.nortecSlots[2], cardsAndRemove2);
			AddCards(lane.nortecSlots[3], cardsAndRemove);
			Card card = lane.NextTroop();
			Card card2 = lane.NextTroop(card);
			// After the swap, the two new front troops become the damage targets.
			this.targets.Clear();
			if ((bool)card)
			{
				this.targets.Add(card);
			}
			if ((bool)card2)
			{
				this.targets.Add(card2);
			}
		}
		base.Resolve(targets, optionalParameter);
	}

	private static List<Card> GetCardsAndRemove(LaneSlot laneSlot)
	{
		List<Card> list = new List<Card>(laneSlot.cards);
		while (laneSlot.Count > 0)
		{
			laneSlot.RemoveCard(laneSlot[0]);
		}
		return list;
	}

	private static void AddCards(LaneSlot laneSlot, List<Card> cards)
	{
		foreach (Card card in cards)
		{
			// Items are dropped during the swap, except void mines.
			if ((bool)card && (card.type != CardType.ITEM || card.id == CardID.VOID_MINE))
			{
				laneSlot.AddCard(card);
			}
		}
	}
}
