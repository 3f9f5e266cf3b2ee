/*
 * Heals each target by healAmount on the master client, crediting this card, then applies the base
 * buff to the same targets.
 */
using UnityEngine;

public class Stimpack : BuffAbility {
	public int healAmount = 1;

	#region implemented abstract members of Ability

	public override void Resolve (Card[] targets, int optionalParameter)
	{
		if(PhotonNetwork.isMasterClient) {
			foreach(Card card in targets) {
				card.Heal(healAmount, this.card);
			}
		}


		base.Resolve (targets, optionalParameter);
	}

	#endregion


}
