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
		// Passing true searches the lane in reverse order, hitting up to two troops.
		Card prev = lane.NextTroop(null, true);
		List<Card> list = new List<Card>();
		if ((bool)prev)
		{
			list.Add(prev);
			prev = lane.NextTroop(prev, true);
			if ((bool)prev)
			{
				list.Add(prev);
			}
		}
		foreach (Card item in list)
		{
			item.TakeDamage(base.card, damage);
		}
		base.Resolve(list.ToArray(), optionalParameter);
	}
}
