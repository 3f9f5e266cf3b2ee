/*
 * Buffs the troop equipping this item, and can be played only when that troop exists and is in
 * combat.
 */
using UnityEngine;
public class ChainsawAbility : BuffAbility
{
	public override void Resolve(Card[] targets, int optionalParameter) {

		targets = new Card[1];
		ItemCard itemMe = (ItemCard)card;
		targets[0] = itemMe.equipee;
		
		base.Resolve(targets, optionalParameter);
	}
	
	public override bool CanBePlayed {
		get {
			if (base.CanBePlayed) {
				ItemCard itemMe = (ItemCard)card;
				if ( itemMe.equipee ) {
					return Game.CardsInCombat.Contains(itemMe.equipee);
				}
			}
			return false;
		}
	}
}
