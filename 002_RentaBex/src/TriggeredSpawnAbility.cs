/*
 * When triggered by its own revealed card, adds spawnedCount top cards from the current wave's
 * hive deck to its hive container on the master client. Resolve ignores any call whose first
 * target is not this card, and it does not call base Resolve.
 */
using UnityEngine;

public class TriggeredSpawnAbility : TriggeredAbility
{
	public int spawnedCount = 1;

	public override void Resolve(Card[] targets, int optionalParameter)
	{
		if (targets.Length <= 0 || targets[0] != card)
		{
			return;
		}
		if (PhotonNetwork.isMasterClient)
		{
			HiveContainer hiveContainer = card.container as HiveContainer;
			if (!hiveContainer)
			{
				hiveContainer = card.previousContainer as HiveContainer;
			}
			if (!hiveContainer)
			{
				Debug.LogError("HiveContainer not found", this);
				return;
			}
			for (int i = 0; i < spawnedCount; i++)
			{
				// The deck index is wave minus one, so wave 1 draws from deck 0.
				hiveContainer.AddCard(Game.hiveDecks[Game.wave - 1].GetTopCard());
			}
		}
	}

	protected override bool OnTriggered(object data, Notification n)
	{
		if (!base.card.revealed)
		{
			return false;
		}
		if ((data as PhotonView).GetComponent<Card>() == base.card)
		{
			return base.OnTriggered(data, n);
		}
		return false;
	}
}
