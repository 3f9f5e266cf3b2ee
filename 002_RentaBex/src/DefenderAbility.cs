/*
 * Makes this card soak up damage aimed at the targets. Each target's next hit is reduced by up to
 * damageAbsorbed, or absorbed completely when that is -1, and this card takes the absorbed amount
 * instead. Each hook removes itself after one hit, and COMBAT_FIGHT_ENDED or PHASE_ENDED removes
 * any hooks left.
 */
using UnityEngine;

public class DefenderAbility : Ability, IEventListener {
	
	private Card[] defendedTargets;
	public int damageAbsorbed = 3;

	public override void Resolve(Card[] targets, int optionalParameter) {
		defendedTargets = targets;
		foreach ( Card t in targets) {
			t.OnBeforeTakeDamage += OnBeforeTakeDamage;
		}
		NotificationCenter.AddListener(this, Notification.COMBAT_FIGHT_ENDED);
		NotificationCenter.AddListener(this, Notification.PHASE_ENDED);
		base.Resolve(targets, optionalParameter);
	}
	void OnDestroy() {
		NotificationCenter.RemoveListener(this);
	}

	bool OnBeforeTakeDamage(ProcCtx ctx) {
		ctx.target.OnBeforeTakeDamage -= OnBeforeTakeDamage;
		if ( PhotonNetwork.isMasterClient ) {
			if ( damageAbsorbed != -1 ) {
				int absorbedDamage = damageAbsorbed;
				
				//reduce the excess damage first
				for (; absorbedDamage > 0 && ctx.excessDamage > 0; absorbedDamage--) {
					ctx.excessDamage--;
				}
				
				//then reduce the direct damage
				while (absorbedDamage > 0 && ctx.damage > 0) {
					ctx.damage--;
					absorbedDamage--;
				}

				// This card takes what was actually absorbed; with absorb 3, excess 1 and damage
				// 4, the excess becomes 0, the damage becomes 2, and this card takes 3.
				card.TakeDamage(ctx.source, damageAbsorbed - absorbedDamage, true, ctx.isCombatDmg);

			}
			else {
				int everything = ctx.damage + ctx.excessDamage;
				ctx.damage = ctx.excessDamage = 0;
				card.TakeDamage(ctx.source, everything, true, ctx.isCombatDmg);
			}
		}
		PlayEffect();
		return true;
	}

	public override bool CanTarget(Card card) {
		if ( card == this.card ) {
			return false;
		}
		return base.CanTarget(card);
	}

	public void Notify (Notification n, object data)
	{
		foreach (Card t in defendedTargets) {
			t.OnBeforeTakeDamage -= OnBeforeTakeDamage;
		}
		NotificationCenter.RemoveListener(this);
	}
}
