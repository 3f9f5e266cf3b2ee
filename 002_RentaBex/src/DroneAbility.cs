/*
 * Hooks the base proc handler to the card's OnOverrun event. When resolved, it raises the
 * DrawDebuff of its lane's division by one, plays its effect on the base and resolves with an
 * empty target list.
 */
using System.Collections.Generic;
using UnityEngine;

public class DroneAbility : TriggeredAbility
{
    protected override void Start()
	{
		base.Start();
		card.OnOverrun += base.ProcHandler;
	}

	public override void Resolve(Card[] targets, int optionalParameter)
	{
		HiveContainer hiveContainer = card.container as HiveContainer;
		if (!hiveContainer)
		{
			hiveContainer = card.previousContainer as HiveContainer;
		}
		hiveContainer.lane.Division.DrawDebuff++;
		if (fx)
		{
			fx.PlayOnBase(card);
		}
		List<Card> noTargets = new List<Card>();
		base.Resolve(noTargets.ToArray(), optionalParameter);
	}
}
