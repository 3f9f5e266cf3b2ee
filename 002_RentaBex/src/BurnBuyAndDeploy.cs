/*
 * Triggers only on notifications about its own card and picks cards costing at most maxCost whose
 * wave is not later than the current one. It plays those cards under this card's owner into this
 * card's container, then burns this card. Cancelling targeting returns the card to its previous
 * container.
 */
using UnityEngine;
using Photon;

public class BurnBuyAndDeploy : TriggeredAbility {

	public int maxCost = 3;

	protected override bool OnTriggered(object data, Notification n) {
		Card me = (data as PhotonView).GetComponent<Card>();
		if ( me != card ) {
			return false;
		}
		return base.OnTriggered(data, n);
	}
	public override void CancelTargeting() {
		card.previousContainer.AddCard(card);
		base.CancelTargeting();
	}
	public override bool CanTarget(Card card) {
		if ( card.cost > maxCost ) {
			return false;
		}
		if ( card.wave > Game.wave ) {
			return false;
		}
		return base.CanTarget(card);
	}
	

	public override void Resolve(Card[] targets, int optionalParameter)
	{
        if (PhotonNetwork.isMasterClient) {
            CardContainer container = card.container;
            foreach (Card target in targets) {
                target.Owner = card.owner;
                target.Play(container);
            }
            card.Burn();
        }
		base.Resolve(targets, optionalParameter);
		
	}
}
