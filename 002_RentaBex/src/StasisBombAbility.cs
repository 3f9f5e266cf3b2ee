/*
 * On the master client, cancels each target's reveal and, when optionalParameter is 0, also
 * re-adds the target to its container.
 */
using UnityEngine;

public class StasisBombAbility : Ability {
	
	public override void Resolve (Card[] targets, int optionalParameter)
	{
		if(PhotonNetwork.isMasterClient) {
			foreach(Card card in targets) {
				card.revealCanceled = true;

				if(optionalParameter == 0) {
					card.container.AddCard(card);
				}
			}
		}

		base.Resolve (targets, optionalParameter);
	}
}
