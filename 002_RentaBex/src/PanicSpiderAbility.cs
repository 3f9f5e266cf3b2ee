/*
 * Moves the target's whole slot to the back of its lane. After FindTarget, the target's container
 * is emptied into a list. If slot 3 is occupied, each slot i+1 shifts into slot i for i from 0 to
 * 2. The saved cards then go into slot 3, and the damage resolve runs.
 */
using System.Collections.Generic;

public class PanicSpiderAbility : TriggeredDamageAbility
{
	public override void Resolve(Card[] targets, int optionalParameter)
	{
		FindTarget();
		if (this.targets != null && this.targets.Count > 0)
		{
			HiveContainer hiveContainer = base.card.container as HiveContainer;
			if (!hiveContainer)
			{
				hiveContainer = base.card.previousContainer as HiveContainer;
			}
			DivisionLane lane = hiveContainer.lane;
			Card target = this.targets[0];
			List<Card> slotCards = new List<Card>();
			CardContainer container = target.container;
			while (container.Count > 0)
			{
				slotCards.Add(container[0]);
				container.RemoveCard(container[0]);
			}
			if (lane.nortecSlots[3][0])
			{
				for (int i = 0; i < 3; i++)
				{
					LaneSlot laneSlot = lane.nortecSlots[i + 1];
					laneSlot.ShiftTo(lane.nortecSlots[i]);
				}
			}
			foreach (Card slotCard in slotCards)
			{
				lane.nortecSlots[3].AddCard(slotCard);
			}
			base.Resolve(this.targets.ToArray(), optionalParameter);
		}
	}
}
