/*
 * Re-adds each target to its own container on the master client before dealing the base direct
 * damage.
 */
using UnityEngine;

public class ShiftDamageAbility : DirectDamage {

	#region implemented abstract members of Ability

	public override void Resolve (Card[] targets, int optionalParameter)
	{
		if(PhotonNetwork.isMasterClient) {
			foreach(Card card in targets) {
				card.container.AddCard(card);
			}
		}

		base.Resolve (targets, optionalParameter);
	}

	#endregion


}
