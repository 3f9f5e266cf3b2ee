/*
 * Heals each buffed card by healing whenever it advances, listening for advances while cards are
 * buffed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HealOnAdvanceBuff : BuffAbility 
{
	public int healing = 1;

	public HealOnAdvanceBuff()
	{
	}

	protected override void Buff(Card c)
	{
		base.Buff(c);
		NotificationCenter.AddListener(this, Notification.CARD_ADVANCED);
	}
	
	protected override void RemoveBuff(Card c)
	{	
		base.RemoveBuff(c);
		// The listener stays until no buffed cards remain.
		if(buffedCards.Count == 0)
		{
			NotificationCenter.RemoveListener(this, Notification.CARD_ADVANCED);
		}
	}

	public override void Notify (Notification n, object data)
	{
		base.Notify (n, data);
		if(n == Notification.CARD_ADVANCED) 
		{
			Card c = (data as PhotonView).GetComponent<Card>();
			if(buffedCards.Contains(c)) 
			{
				if(PhotonNetwork.isMasterClient) 
				{
					c.Heal(healing, card);
				}
				// Targets become only the healed card, so the effect plays on it; healing runs
				// only on the master, but the effect plays on every client.
				targets = new List<Card>();
				targets.Add(c);
				card.PlayAbilityEffect(this, null);
			}
		}
	}
}
