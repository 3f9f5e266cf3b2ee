/*
 * Buffs cards so that damage which leaves a buffed card dead resolves the ability on it, within
 * the wave and use limits. Combat damage dealt or taken by a buffed card removes its buff, and on
 * the master client that removal sets the card's damage to its hp. Every buff is cleared when the
 * round ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class SaviorArmorBuff : BuffAbility {
	List<int> combatCounts = new List<int>();

	protected override bool ProcHandler (ProcCtx ctx)
	{
		if(Game.wave < playableWave) return false;

		if(usesPerRound != 0 && usesThisRound >= usesPerRound) return false;
		if(usesPerGame > 0 && usesThisGame >= usesPerGame) return false;

		if(ctx.type == ProcType.ON_TOOK_DAMAGE) {
			if( ctx.target.IsDead ) {
				// kill the unit and remove the buff
				Resolve(new Card[]{ctx.target}, 0);
			}
		}

		return false;
	}

	protected override void Buff (Card c)
	{
		NotificationCenter.AddListener(this, Notification.ROUND_ENDED);

		combatCounts.Add(c.combatsThisRound);

		base.Buff (c);
		c.OnTakeDamage += OnTakeDamage;
		c.OnAttack += OnAttack;
	}

	bool OnTakeDamage (ProcCtx ctx)
	{
		if(!ctx.isCombatDmg) return false;

		RemoveBuff(ctx.target);
		return false;
	}

	bool OnAttack (ProcCtx ctx)
	{
		if(!ctx.isCombatDmg) return false;

		RemoveBuff(ctx.source);
		return false;
	}

	protected override void RemoveBuff (Card c)
	{
		if(!buffedCards.Contains(c)) {
			Debug.LogError("Trying to remove Savior from a not-buffed card!");
			return;
		}

		c.OnTakeDamage -= OnTakeDamage;
		c.OnAttack -= OnAttack;

		// The index is read before base.RemoveBuff drops the card, which keeps combatCounts at the
		// same positions as buffedCards.
		int index = buffedCards.IndexOf(c);
		this.combatCounts.RemoveAt(index);
		base.RemoveBuff (c);

		if(PhotonNetwork.isMasterClient) {
			c.damage = c.hp;
		}

	}

	public override void Notify (Notification n, object data)
	{
		if(buffedCards.Count == 0) {
			NotificationCenter.RemoveListener(this, lastsUntil);
		}

		if(n == Notification.ROUND_ENDED)
		{
			ClearBuff();
		}
	}
}
