/*
 * Burns a card in its own lane. ProcHandler caches the lane from the current or previous hive
 * container and walks NextTroop to the first TROOP, returning false if there is none. Otherwise it
 * sets the card's Owner to the lane's division and announces the trigger over the network.
 * CanTarget accepts only cards in slots of that cached lane, and fills the cache itself if
 * ProcHandler has not run yet.
 */
using UnityEngine;

public class EaterOfHopeAbility : TriggeredAbility
{
	private DivisionLane lane;

	public override void Resolve(Card[] targets, int optionalParameter)
	{
		targets[0].Burn();
		base.Resolve(targets, optionalParameter);
	}

	protected override bool ProcHandler(ProcCtx ctx)
	{
		HiveContainer hiveContainer = this.card.container as HiveContainer;
		if (!hiveContainer)
		{
			hiveContainer = this.card.previousContainer as HiveContainer;
		}
		lane = hiveContainer.lane;
		Card troop = lane.NextTroop();
		while (troop && troop.type != CardType.TROOP)
		{
			troop = lane.NextTroop(troop);
		}
		if (!troop)
		{
			return false;
		}
		this.card.Owner = lane.Division;
		NotificationCenter.NetAnnounce(Notification.ABILITY_TRIGGERED, this.card, Index);
		return true;
	}

	public override bool CanTarget(Card card)
	{
		if (!lane)
		{
			HiveContainer hiveContainer = this.card.container as HiveContainer;
			if (!hiveContainer)
			{
				hiveContainer = this.card.previousContainer as HiveContainer;
			}
			lane = hiveContainer.lane;
		}
		LaneSlot laneSlot = card.container as LaneSlot;
		if (!laneSlot || laneSlot.lane != lane)
		{
			return false;
		}
		return base.CanTarget(card);
	}
}
