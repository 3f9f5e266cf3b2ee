using UnityEngine;

/// <summary>
/// Hits the first enemy in the hive lane opposite this card's slot.
/// </summary>
public class ShockwaveAbility : ShiftDamageAbility {
	#region implemented abstract members of Ability

	public override void Resolve (Card[] targets, int optionalParameter)
	{
		LaneSlot mySlot = card.container as LaneSlot;
		// Expects this card to be in a lane slot.
		CardContainer deck = mySlot.lane.hiveLane;

		Card c = null;
		foreach(Card enemy in deck) {
			if(enemy) {
				c = enemy;
				break;
			}
		}

		if(c) base.Resolve(new Card[]{ c }, optionalParameter);
		else Debug.LogError("No enemy to deal damage");
	}

	public override bool CanBePlayed {
		get {
			if(Game.currentPhase != GamePhase.COMBAT) return false;
			// Only the division that owns the card can play it, and only during its own turn.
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
