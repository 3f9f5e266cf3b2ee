/*
 * When a card dies, damages the troop after it in its lane by the dead card's power. The damage is
 * applied only on the master client, but every client resolves with that troop as the target.
 */
using UnityEngine;

public class DamageNextAbility : TriggeredAbility
{
	public override void Resolve(Card[] targets, int optionalParameter)
	{
		Card killedCard = targets[1];
		LaneSlot laneSlot = killedCard.container as LaneSlot;
		if (!laneSlot)
		{
			laneSlot = killedCard.previousContainer as LaneSlot;
		}
		if (!laneSlot)
		{
			Debug.LogError("Cant find killed card's slot");
			return;
		}
		Card nextTroop = laneSlot.lane.NextTroop(killedCard);
		if (!nextTroop)
		{
			Debug.Log("No card to damage");
			return;
		}
		if (PhotonNetwork.isMasterClient)
		{
			nextTroop.TakeDamage(killedCard, killedCard.power);
		}
		base.Resolve(new Card[1] { nextTroop }, optionalParameter);
	}
}
