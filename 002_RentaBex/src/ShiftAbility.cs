using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Moves this card to another slot in its own lane.
/// </summary>
public class ShiftAbility : TriggeredAbility {

	public override void Resolve (Card[] targets, int optionalParameter)
	{
		List<Card> cards = new List<Card>();
		cards.Add(this.card);

		base.Resolve (cards.ToArray(), optionalParameter);

		LaneSlot s = this.card.container as LaneSlot;
		if(s) {
			LaneSlot other = null;
			foreach(LaneSlot lane in s.lane.nortecSlots) {
				// Picks the last slot in the list that is not the current one.
				if(lane != s) other = lane; 
			}

			other.AddCard(card);
		}
		else card.container.AddCard(card);
	}



}
