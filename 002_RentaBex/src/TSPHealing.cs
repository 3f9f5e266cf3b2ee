/*
 * Heals by half the equipee's hp rounded up (hp 7 gives 4), then trashes the item on the master
 * client.
 */
using UnityEngine;

public class TSPHealing : Healing {
	public override void Resolve (Card[] targets, int optionalParameter)
	{
		// heal itemCard.equipee with half hp round up
		ItemCard itemCard = card as ItemCard;
		healingAmount = Mathf.CeilToInt(((float)itemCard.equipee.hp)/2F);

		base.Resolve (targets, optionalParameter);

		if(PhotonNetwork.isMasterClient) {
			itemCard.Trash();
		}
	}


}
