using UnityEngine;

public class DamageNextAbility : TriggeredAbility
{
	public override void Resolve(Card[] targets, int optionalParameter)
	{
		Card card = targets[1];
		// A killed card may already have left its slot, so the previous container is tried as a
		// fallback.
		LaneSlot laneSlot = card.container as LaneSlot;
		if (!laneSlot)
		{
			laneSlot = card.previousContainer as LaneSlot;
		}
		if (!laneSlot)
		{
			Debug.LogError("Cant find killed card's slot");
			return;
		}
		Card card2 = laneSlot.lane.NextTroop(card);
		if (!card2)
		{
			Debug.Log("No card to damage");
			return;
		}
		// Only the host applies damage; every client still runs the base resolve below.
		if (PhotonNetwork.isMasterClient)
		{
			// Damage equals the killed card's power and is credited to the killed card, not to
			// this ability's card.
			card2.TakeDamage(card, card.power);
		}
		base.Resolve(new Card[1] { card2 }, optionalParameter);
	}
}
