/*
 * Deals damage (3 unless set) to at most two troops of its lane, passing true as NextTroop's
 * second argument, the reverse flag in TriggeredDamageAbility's calls. An empty lane resolves with
 * an empty target list.
 */
using System.Collections.Generic;

public class SporeLauncherAbility : TriggeredAbility
{
	public int damage = 3;

	public override void Resolve(Card[] targets, int optionalParameter)
	{
		HiveContainer hiveContainer = base.card.container as HiveContainer;
		if (!hiveContainer)
		{
			hiveContainer = base.card.previousContainer as HiveContainer;
		}
		DivisionLane lane = hiveContainer.lane;
		Card prev = lane.NextTroop(null, true);
		List<Card> hitTroops = new List<Card>();
		if (prev)
		{
			hitTroops.Add(prev);
			prev = lane.NextTroop(prev, true);
			if (prev)
			{
				hitTroops.Add(prev);
			}
		}
		foreach (Card troop in hitTroops)
		{
			troop.TakeDamage(base.card, damage);
		}
		base.Resolve(hitTroops.ToArray(), optionalParameter);
	}
}
