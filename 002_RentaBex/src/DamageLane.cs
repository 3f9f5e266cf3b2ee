/*
 * Damages every card in the chosen target's container and reveals each one on the master client
 * first. Errors while collecting the cards are logged, and the cards already collected still
 * resolve.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DamageLane : DirectDamage
{
	public override void Resolve(Card[] targets, int optionalParameter)
	{
		this.targets = new List<Card>();
		try {
			Card target = targets[0];
			CardContainer container = target.container;
			foreach (Card lc in container) {
				if ( PhotonNetwork.isMasterClient ) {
					lc.StartCoroutine(lc.Reveal(true));
				}
				this.targets.Add(lc);
			}
			
		} catch (Exception e) {
			Debug.LogException(e);
		}
		base.Resolve(this.targets.ToArray(), optionalParameter);
	}
}
