using System.Collections.Generic;
using UnityEngine;

public class TriggeredDamageAbility : TriggeredAbility
{
    public bool reverse;

	public WeatherBonus weatherBonus;

	public int damage = 2;

	public override void Resolve(Card[] targets, int optionalParameter, Card[] highlights = null)
	{
		// Targets already set by a subclass are kept; a fresh search runs only when the list is
		// empty.
		if (this.targets == null || this.targets.Count == 0)
		{
			FindTarget();
		}
		if (PhotonNetwork.isMasterClient)
		{
			int num = damage + weatherBonus.CurrentBonus;
			foreach (Card target in this.targets)
			{
				// Zero or negative totals from the weather bonus deal no damage.
				if (num > 0)
				{
					target.TakeDamage(card, num);
				}
			}
		}
		base.Resolve(this.targets.ToArray(), optionalParameter, highlights);
	}

	protected virtual void FindTarget()
	{
		HiveContainer hiveContainer = base.card.container as HiveContainer;
		if (!hiveContainer)
		{
			hiveContainer = base.card.previousContainer as HiveContainer;
		}
		DivisionLane lane = hiveContainer.lane;
		Card card = lane.NextTroop(null, reverse);
		List<Card> list = new List<Card>();
		if ((bool)card)
		{
			list.Add(card);
			// numTargets sets the cap on how many troops are collected.
			for (int i = 1; i < numTargets; i++)
			{
				card = lane.NextTroop(card, reverse);
				if (!card)
				{
					break;
				}
				list.Add(card);
			}
		}
		targets = list;
	}
}
