using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One-shot trigger attached to a recovered item card; it equips that item onto the targeted troop,
/// then detaches itself.
/// </summary>
public class RecoverAndDeployAbility : TriggeredAbility {
	public override void Resolve (Card[] targets, int optionalParameter)
	{
		Card card = targets[0];

		if(PhotonNetwork.isMasterClient) {
			this.card.Play(card.container);
			this.card.Owner = card.Owner;
		}

		// Runs on every client so the trigger fires only once everywhere.
		this.card.triggeredAbilities.Remove(this);

		base.Resolve (targets, optionalParameter);
	}

	// A one-shot trigger with no triggers of its own (its card waits in the hand): playable when queued, as triggered abilities are.
	public override bool CanBePlayed { get { return true; } }

	public override bool CanTarget (Card card)
	{
		if(!base.CanTarget (card)) return false;

		Troop targetCard = card as Troop;
		if(!targetCard ) return false;

		ItemCard itemCard = this.card as ItemCard;
		if(!itemCard) return false;

		return targetCard.CanEquip(itemCard);
	}
}
