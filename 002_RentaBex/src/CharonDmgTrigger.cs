/*
 * Passes damage on to the next card when the trigger had positive excess damage. From a lane slot,
 * the target is the card at index 1 of the lane's hive lane. From a hive, it is the next troop
 * after the last combat's Nortec card. Nothing resolves if no such card exists.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharonDmgTrigger : DmgOnTrigger
{
	public override void Resolve(Card[] targets, int optionalParameter)
	{
		Card equipee = (card as ItemCard).equipee;
		LaneSlot ls = equipee.container as LaneSlot;
		var nextTargets = new List<Card>();
		if (ls) {
			if ( ls.lane.hiveLane[1] ) {
				nextTargets.Add(ls.lane.hiveLane[1]);
			}
		}
		else {
			HiveContainer hc = equipee.container as HiveContainer;
			Card next = hc.lane.NextTroop(equipee.lastCombat.nortecCard);
			if ( next ) {
				nextTargets.Add(next);
			}
		}
		if ( nextTargets.Count > 0 ) {
			base.Resolve(nextTargets.ToArray(), optionalParameter);
		}
	}

	override protected bool ProcHandler(ProcCtx ctx) {
		if ( ctx.excessDamage > 0 ) {
			return base.ProcHandler(ctx);
		}
		return false;
	}
}
