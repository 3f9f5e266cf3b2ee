/*
 * Base class for abilities that damage troops in the card's lane. Resolve runs FindTarget only
 * when no targets are already set. On the master client, it deals damage plus the current weather
 * bonus to each target. FindTarget chains NextTroop, in reverse when reverse is set, to collect up
 * to numTargets troops.
 */
using System.Collections.Generic;
using UnityEngine;

public class TriggeredDamageAbility : TriggeredAbility
{
    public bool reverse;

	public WeatherBonus weatherBonus;

	public int damage = 2;

	public override void Resolve(Card[] targets, int optionalParameter, Card[] highlights = null)
	{
		if (this.targets == null || this.targets.Count == 0)
		{
			FindTarget();
		}
		if (PhotonNetwork.isMasterClient)
		{
			int totalDamage = damage + weatherBonus.CurrentBonus;
			foreach (Card target in this.targets)
			{
				// Example: damage 2 with a bonus of -2 totals 0, so no damage is dealt, but the
				// targets still resolve.
				if (totalDamage > 0)
				{
					target.TakeDamage(card, totalDamage);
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
		Card troop = lane.NextTroop(null, reverse);
		List<Card> troops = new List<Card>();
		if (troop)
		{
			troops.Add(troop);
			for (int i = 1; i < numTargets; i++)
			{
				troop = lane.NextTroop(troop, reverse);
				if (!troop)
				{
					break;
				}
				troops.Add(troop);
			}
		}
		targets = troops;
	}
}
