/*
 * Mirrors the four lane slots on the master client and then damages the troops at the front. Cards
 * are pulled out of each slot and re-added in swapped order (0↔3, 1↔2), dropping ITEM cards other
 * than VOID_MINE. The new front troop and the troop after it are stored in this.targets, and the
 * base Resolve uses that list because it only searches when the list is empty.
 */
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
			// All four slots are emptied before any refill, so no card is added to a slot that
			// still holds its old cards.
			List<Card> slot0Cards = GetCardsAndRemove(lane.nortecSlots[0]);
			List<Card> slot1Cards = GetCardsAndRemove(lane.nortecSlots[1]);
			List<Card> slot2Cards = GetCardsAndRemove(lane.nortecSlots[2]);
			List<Card> slot3Cards = GetCardsAndRemove(lane.nortecSlots[3]);
			AddCards(lane.nortecSlots[0], slot3Cards);
			AddCards(lane.nortecSlots[1], slot2Cards);
			AddCards(lane.nortecSlots[2], slot1Cards);
			AddCards(lane.nortecSlots[3], slot0Cards);
			Card frontTroop = lane.NextTroop();
			Card nextTroop = lane.NextTroop(frontTroop);
			this.targets.Clear();
			if (frontTroop)
			{
				this.targets.Add(frontTroop);
			}
			if (nextTroop)
			{
				this.targets.Add(nextTroop);
			}
		}
		base.Resolve(targets, optionalParameter);
	}

	private static List<Card> GetCardsAndRemove(LaneSlot laneSlot)
	{
		List<Card> removed = new List<Card>(laneSlot.cards);
		while (laneSlot.Count > 0)
		{
			laneSlot.RemoveCard(laneSlot[0]);
		}
		return removed;
	}

	private static void AddCards(LaneSlot laneSlot, List<Card> cards)
	{
		foreach (Card card in cards)
		{
			if (card && (card.type != CardType.ITEM || card.id == CardID.VOID_MINE))
			{
				laneSlot.AddCard(card);
			}
		}
	}
}
