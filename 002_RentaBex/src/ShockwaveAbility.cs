/*
 * Deals shift damage to the first card present in the hive lane facing this card's slot. It can be
 * played only during combat, while the card's owner is the current division.
 */
using UnityEngine;

public class ShockwaveAbility : ShiftDamageAbility {
	#region implemented abstract members of Ability

	public override void Resolve (Card[] targets, int optionalParameter)
	{
		LaneSlot mySlot = card.container as LaneSlot;
		CardContainer hiveLane = mySlot.lane.hiveLane;

		Card target = null;
		// Null entries are skipped; an empty lane only logs an error.
		foreach(Card enemy in hiveLane) {
			if(enemy) {
				target = enemy;
				break;
			}
		}

		if(target) base.Resolve(new Card[]{ target }, optionalParameter);
		else Debug.LogError("No enemy to deal damage");
	}

	public override bool CanBePlayed {
		get {
			if(Game.currentPhase != GamePhase.COMBAT) return false;
			if(Game.instance.CurrentDivision != card.owner) return false;

			return base.CanBePlayed;
		}
	}

    public override bool CanTarget(Card card)
    {
		return base.CanTarget(card);
    }

	#endregion


}
