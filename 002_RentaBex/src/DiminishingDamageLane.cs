/*
 * Damages up to initialDamage cards in the target's container, each taking one less than the card
 * before; with 3, the first three cards take 3, 2 and 1. Null entries are skipped, and damage is
 * dealt only on the master client after the cards are revealed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DiminishingDamageLane : Ability
{
	public int initialDamage = 3;

	public override void Resolve(Card[] targets, int optionalParameter)
	{
		this.targets = new List<Card>();
		try {
			Card target = targets[0];
			CardContainer container = target.container;

			int damage = initialDamage;
			for (int i = 0; (damage > 0 && i < container.Count); i++) {
				if ( container[i] ) {
					this.targets.Add (container[i]);
					--damage;
				}
			}
			
			// Reset damage after getting pre-damage count
			damage = initialDamage;
			
			if (PhotonNetwork.isMasterClient) {
				foreach (Card lc in this.targets) {
					lc.StartCoroutine(lc.Reveal(true));
				}
				foreach (Card lc in this.targets) {
					lc.TakeDamage (card, damage);
					damage--;
				}
			}
			
		} catch (Exception e) {
			Debug.LogException(e);
		}
		base.Resolve(this.targets.ToArray(), optionalParameter);
	}
}
