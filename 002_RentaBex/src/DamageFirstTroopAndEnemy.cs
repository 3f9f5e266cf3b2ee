/*
 * Damages the chosen target, whose container must be a hive, together with the next troop in that
 * hive's lane. The troop takes troopDamage when that is non-negative, and every other target takes
 * the base damage.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class DamageFirstTroopAndEnemy : DirectDamage
{
	
	private Card firstTroop;
	public int troopDamage = -1;

	public override void Resolve(Card[] targets, int optionalParameter)
	{
		try {
			
			if (this.targets == null) {
				this.targets = new List<Card>();
			}
			this.targets.Clear();
			this.targets.Add(targets[0]);
			
			HiveContainer hive = targets[0].container as HiveContainer;
			firstTroop = hive.lane.NextTroop();
			if (firstTroop) {
				this.targets.Add(firstTroop);
			}
			
			base.Resolve(this.targets.ToArray(), optionalParameter);
			// Clearing firstTroop after resolving stops GetDamage from singling it out later.
			firstTroop = null;
		} catch (Exception e) {
			Debug.LogException(e);
		}
	}
	
	public override int GetDamage(Card c)
	{
		if ( c == firstTroop && troopDamage >= 0 ) {
			return troopDamage;
		}
		return base.GetDamage(c);
	}
}
