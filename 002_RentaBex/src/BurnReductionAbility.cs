/*
 * Cost-reduction buff that targets and buffs only cards costing more than minCost from waves up to
 * the current one. After resolving, it burns its own card on the master client.
 */
using UnityEngine;

public class BurnReductionAbility : CostReductionAbility {

	private int minCost;

	override protected void Buff(Card c) {
		if ( c.cost > minCost ) {
			base.Buff(c);
		}
	}

	public override void Resolve(Card[] targets, int optionalParameter)
	{
		base.Resolve(targets, optionalParameter);
        if (PhotonNetwork.isMasterClient) {
            card.Burn();
        }
    }
	public override bool CanTarget(Card card) {
		if ( card.cost <= minCost ) {
			return false;
		}
		if ( card.wave > Game.wave ) {
			return false;
		}
		return base.CanTarget(card);
	}
}
