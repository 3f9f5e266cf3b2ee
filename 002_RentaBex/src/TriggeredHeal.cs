/*
 * On the master client, heals each target by healingAmount and logs it, crediting this card,
 * before the base triggered resolve runs.
 */
using UnityEngine;

public class TriggeredHeal : TriggeredAbility {
	public int healingAmount = 0;

	public override void Resolve (Card[] targets, int optionalParameter)
	{
		if(PhotonNetwork.isMasterClient) {
			foreach(Card card in targets) {
				Debug.Log("Healing " + card + " for " + healingAmount);
				card.Heal(this.healingAmount, this.card);
			}
		}


		base.Resolve (targets, optionalParameter);
	}
}
