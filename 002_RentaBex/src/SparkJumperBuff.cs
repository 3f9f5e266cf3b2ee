/*
 * Buffs the troop equipping this item, ignoring the given targets, and trashes the item once the
 * buff is removed. It can be played outside combat start only, while its equipee is among the
 * cards in combat.
 */
using UnityEngine;
using System.Collections.Generic;

public class SparkJumperBuff : BuffAbility {
	#region implemented abstract members of Ability

	public override void Resolve (Card[] targets, int optionalParameter)
	{
		List<Card> cards = new List<Card>();
		ItemCard item = card as ItemCard;
		cards.Add(item.equipee);

        base.Resolve(cards.ToArray(), optionalParameter);
	}

	protected override void RemoveBuff (Card c)
	{
		base.RemoveBuff (c);
		card.Trash();
	}

	public override bool CanBePlayed {
		get {
			if(base.CanBePlayed) {
				if(Game.combatPhase == CombatPhase.COMBAT_START) return false;

				ItemCard item = card as ItemCard;
				if(item.equipee) {
					return Game.CardsInCombat.Contains(item.equipee);
				}
			}

			return false;
		}
	}

	#endregion
}
