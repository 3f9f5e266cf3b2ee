using System.Collections.Generic;
using UnityEngine;

public class CharonDmgTrigger : DmgOnTrigger
{
	public override void Resolve(Card[] targets, int optionalParameter)
	{
		Card c = (card as ItemCard).equipee;
		// From a lane slot the target is hiveLane[1]; from the hive it is the next troop after the
		// last combat's nortec card.
		LaneSlot ls = c.container as LaneSlot;
		var list = new List<Card>();
		if (ls) {
			if ( ls.lane.hiveLane[1] ) {
				list.Add(ls.lane.hiveLane[1]);
			}
		}
		else {
			HiveContainer hc = c.container as HiveContainer;
			Card next = hc.lane.NextTroop(c.lastCombat.nortecCard);
			if ( next ) {
				list.Add(next);
			}
		}
		if ( list.Count > 0 ) {
			base.Resolve(list.ToArray(), optionalParameter);
		}
	}

	override protected bool ProcHandler(ProcCtx ctx) {
		// Fires only when damage spilled past its target.
		if ( ctx.excessDamage > 0 ) {
			return base.ProcHandler(ctx);
		}
		return false;
	}
}
