/*
 * On the master client, heals every target by healingAmount with this card as the source, logging
 * each heal.
 */
using UnityEngine;

public class Healing : Ability 
{
	public int healingAmount = 1;

	public Healing()
	{
	}
	public override void Resolve(Card[] targets, int optionalParameter)
	{
		if(PhotonNetwork.isMasterClient) 
		{
			foreach(Card c in targets) 
			{
				Debug.Log ("Healing " + c + " for " + healingAmount);
				c.Heal(healingAmount, card);
			}
		}
		base.Resolve (targets, optionalParameter);
	}
}
