/*
 * Protects target cards against one hit of non-combat damage from a hive card while combat
 * resolves. Up to damageToPrevent is cut from excess damage first and the rest from regular
 * damage, and the source takes damage back. Each card's protection ends on its first hit, and
 * cards still protected when a combat fight ends are released by Notify.
 */
using UnityEngine;
using System.Collections.Generic;

public class RevealDamagePrevention : Ability, IEventListener {
	public int damageToPrevent = 2;
	public int damage = 2;
	public AbilityEffect damageFX;

	List<Card> protectedCards = new List<Card>();

	void Start() {
		NotificationCenter.AddListener(this, Notification.COMBAT_FIGHT_ENDED);
	}

	void OnDestroy() {
		NotificationCenter.RemoveListener(this, Notification.COMBAT_FIGHT_ENDED);
	}

	#region implemented abstract members of Ability

	public override void Resolve (Card[] targets, int optionalParameter)
	{
		foreach(Card card in targets) {
			protectedCards.Add(card);
			card.OnBeforeTakeDamage += OnBeforeTakeDamage;
		}

		base.Resolve (targets, optionalParameter);
	}

	bool OnBeforeTakeDamage (ProcCtx ctx)
	{
		// The handler is unhooked before the checks, so a hit that is ignored still ends this
		// card's protection.
		ctx.target.OnBeforeTakeDamage -= OnBeforeTakeDamage;
		protectedCards.Remove(ctx.target);

		if(Game.combatPhase != CombatPhase.RESOLVING) return false;

		if(ctx.source.type != CardType.HIVE) return false;
		if(ctx.isCombatDmg) return false;

		if(ctx.damage <= 0) return false;

		if(PhotonNetwork.isMasterClient) {
			// With damageToPrevent 2, excess 1 and damage 3 become excess 0 and damage 2; excess 5
			// becomes 3 and the damage is left untouched.
			int excessPrevented = 0;
			if(ctx.excessDamage > 0) {
				int preventedAmount = Mathf.Min(ctx.excessDamage, damageToPrevent);
				ctx.excessDamage -= preventedAmount;
				excessPrevented += preventedAmount;
			}

			if(damageToPrevent > excessPrevented) {
				int preventedAmount = Mathf.Min(ctx.damage, damageToPrevent - excessPrevented);
				ctx.damage -= preventedAmount;
			}

			ctx.source.TakeDamage(card, damage, true);
		}

		if(damageFX) damageFX.Play(ctx.source, ctx.target);

		return true;
	}

	public override bool CanBePlayed {
		get {
			if(Game.currentPhase != GamePhase.COMBAT) return false;
			if(Game.combatPhase != CombatPhase.RESOLVING) return false;

			return base.CanBePlayed;
		}
	}

	#endregion

	#region IEventListener implementation

	public void Notify (Notification n, object data)
	{
		foreach(Card card in protectedCards) {
			if(card) {
				card.OnBeforeTakeDamage -= OnBeforeTakeDamage;
			}
		}

		protectedCards.Clear();
	}

	#endregion
}
