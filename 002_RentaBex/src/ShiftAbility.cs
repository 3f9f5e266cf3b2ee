/*
 * Resolves on its own card, then moves that card into another slot of its lane, or re-adds it to
 * its container when that is not a lane slot.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShiftAbility : TriggeredAbility {

	public override void Resolve (Card[] targets, int optionalParameter)
	{
		List<Card> cards = new List<Card>();
		cards.Add(this.card);

		base.Resolve (cards.ToArray(), optionalParameter);

		LaneSlot slot = this.card.container as LaneSlot;
		if(slot) {
			LaneSlot other = null;
			// The last slot that differs from the current one wins.
			foreach(LaneSlot candidate in slot.lane.nortecSlots) {
				if(candidate != slot) other = candidate; 
			}

			other.AddCard(card);
		}
		else card.container.AddCard(card);
	}



}
