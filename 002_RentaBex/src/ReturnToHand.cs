/*
 * Sends cards back to a hand: either the ability's own card or the given targets, calling Heal(-1,
 * null) on each first when heal is set. It can be played only while its card sits in a lane slot.
 */
using UnityEngine;

public class ReturnToHand : Ability {
	public bool self = true;
	public bool heal = true;

	public override void Resolve (Card[] targets, int optionalParameter)
	{
		if(self) targets = new Card[]{this.card};

		if(PhotonNetwork.isMasterClient) {
			foreach( Card card in targets) {
				// A card without an owner goes to the hand of its container's owner.
				CardContainer myTargetDeck = card.owner ? 
					card.owner.hand : card.container.owner.hand;
				
				if(heal) {
					card.Heal(-1, null);
				}

				myTargetDeck.AddCard(card);
			}
		}

		base.Resolve (targets, optionalParameter);
	}

	public override bool CanBePlayed {
		get {
			if(!base.CanBePlayed) return false;

			return card.container is LaneSlot;
		}
	}
}
