/*
 * On the master client, each target that is a Division draws cardsToDraw cards, and other targets
 * are ignored.
 */
using UnityEngine;

public class CardDrawAbility : Ability
{
	public int cardsToDraw = 1;

	public override void Resolve(Card[] targets, int optionalParameter) {
		if (PhotonNetwork.isMasterClient) {
			foreach (Card t in targets) {
				Division d = t as Division;
				if (d) {
					for (int i = 0; i < cardsToDraw; i++) {
						d.DrawCard();
					}
				}
			}
		}
		base.Resolve(targets, optionalParameter);
	}
}
