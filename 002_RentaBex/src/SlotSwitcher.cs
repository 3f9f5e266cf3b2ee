/*
 * Swaps the cards of two lane slots on the master client: the first slot's card is taken out, the
 * second slot's card moves into the first slot, then the taken card goes into the second.
 */
using UnityEngine;

public class SlotSwitcher : Ability {

	#region implemented abstract members of Ability

	public override void Resolve (Card[] targets, int optionalParameter)
	{
		if(PhotonNetwork.isMasterClient) {
			LaneSlot slot1 = (targets[0].container as LaneSlot);
			LaneSlot slot2 = (targets[1].container as LaneSlot);

			Card c1 = slot1[0];
			slot1.RemoveCard(c1);
			slot1.AddCard(slot2[0]);
			slot2.AddCard(c1);

		}

		base.Resolve (targets, optionalParameter);
	}

	public override bool CanTarget (Card card)
	{
		// The first pick is free; the second must sit in the same lane as the first.
		if(targets.Count < 1) return base.CanTarget(card);

		if(base.CanTarget(card)) {
			DivisionLane l1 = (targets[0].container as LaneSlot).lane;
			DivisionLane l2 = (card.container as LaneSlot).lane;

			return l1 == l2;
		}
		else return false;
	}

	#endregion


}
