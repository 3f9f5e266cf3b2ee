/*
 * Burns a chosen card, by default one with the same Owner as this card, and buffs this ability's
 * own card. When buffPower is set, the burned card's cost becomes the power bonus. The ability can
 * be played only while its card is in combat.
 */
using UnityEngine;
public class BurnAndBuff : BuffAbility {

	public bool buffPower;
	public bool canTargetOnlyOwned = true;
	
	public override void Resolve(Card[] targets, int optionalParameter) {
        
        Card c = targets [0];
        
		if ( c == null ) {
			Debug.LogError ("Cant find card to burn");
			return;
		}
		if ( c.isBurned ) {
			Debug.LogErrorFormat ("Card '{0}' already burned", c);
			return;
		}

		if (buffPower) {
			powerBonus = c.cost;
		}
        if (PhotonNetwork.isMasterClient)
        {
            c.Burn();
        }
        // The targets are replaced by this card, so burning a cost-3 card with buffPower gives
        // this card +3 power.
        base.Resolve(new Card[] { card }, optionalParameter);
    }

	override public bool CanTarget(Card card) {
        
		if ( card.cost <= 0 ) {
			return false;
		}
		if ( canTargetOnlyOwned && card.Owner != this.card.Owner ) {
			return false;
		}
		return base.CanTarget(card);
	}

	override protected void RemoveBuff(Card c) {
		usesThisRound = 0;
		base.RemoveBuff (c);
	}


	public override bool CanBePlayed {
		get {
			if (base.CanBePlayed) {
				return Game.CardsInCombat.Contains(card);
			}
			return false;
		}
	}
}
