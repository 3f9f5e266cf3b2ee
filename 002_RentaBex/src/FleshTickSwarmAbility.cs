/*
 * Buffs its card once for each troop killed in its lane this round. OnTriggered accepts only a
 * TROOP whose current or previous LANE container belongs to the same lane as this card's hive
 * container. ProcHandler then runs the base handler troopsKilledThisRound times and logs the gain.
 * Resolve narrows each buff to the first target.
 */
using UnityEngine;

public class FleshTickSwarmAbility : BuffAbility
{
	public override void Resolve(Card[] targets, int optionalParameter)
	{
		base.Resolve(new Card[1] { targets[0] }, optionalParameter);
	}

	protected override bool ProcHandler(ProcCtx ctx)
	{
		HiveContainer hiveContainer = card.container as HiveContainer;
		if (!hiveContainer)
		{
			hiveContainer = card.previousContainer as HiveContainer;
		}
		if (!hiveContainer)
		{
			Debug.LogError("Card not in a container");
			return false;
		}
		int troopsKilledThisRound = hiveContainer.lane.troopsKilledThisRound;
		// Example: three troops killed this round give three base proc calls, while zero kills
		// give none.
		for (int i = 0; i < troopsKilledThisRound; i++)
		{
			base.ProcHandler(ctx);
		}
		LogPatternBeforeResolve = "[C_FULL]'s Power and HP increased";
		LogAbilityBeforeResolve();
		// The result is false whatever the loop did; the base calls inside it carry the proc work.
		return false;
	}

	protected override bool OnTriggered(object data, Notification n)
	{
		if (base.card.IsDead || !base.card.revealed)
		{
			return false;
		}
		if ((data as PhotonView).GetComponent<Card>().type == CardType.TROOP)
		{
			HiveContainer hiveContainer = base.card.container as HiveContainer;
			if (!hiveContainer)
			{
				hiveContainer = base.card.previousContainer as HiveContainer;
			}
			if (!hiveContainer)
			{
				Debug.LogError("Card not in a container");
				return false;
			}
			CardContainer cardContainer = (data as PhotonView).GetComponent<Card>().container;
			if (!cardContainer || cardContainer.type != ContainerType.LANE)
			{
				cardContainer = (data as PhotonView).GetComponent<Card>().previousContainer;
			}
			if (!cardContainer || cardContainer.type != ContainerType.LANE)
			{
				Debug.LogError("Killed card not in a container");
				return false;
			}
			if (hiveContainer.lane != (cardContainer as LaneSlot).lane)
			{
				return false;
			}
			return base.OnTriggered(data, n);
		}
		return false;
	}
}
