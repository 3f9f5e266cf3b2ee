/*
 * Deals this ability's damage back to the source that damaged the card, on the master client and
 * only when that damage was positive.
 */
using System.Collections.Generic;
using UnityEngine;

public class DamageShield : DmgOnTrigger {
	
	public override void Resolve(Card[] targets, int optionalParameter) {
		if ( PhotonNetwork.isMasterClient && procCtx.damage > 0 ) {
			List<Card> t = new List<Card>();
			t.Add(procCtx.source);
			base.Resolve(t.ToArray(), optionalParameter);
		}
	}
}
