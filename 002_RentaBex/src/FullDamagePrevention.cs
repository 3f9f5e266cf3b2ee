using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Shields cards from damage until a hit uses up the shield or a round or phase ending clears it.
/// </summary>
public class FullDamagePrevention : Ability, IEventListener 
{
	[FormerlySerializedAs("targetEntireLane")]
	public bool targetOtherTroopsInLane;
	public bool targetEquipee;
	/// <summary>
	/// -1 blocks all damage, -99 blocks an amount equal to the wave, any other value is a fixed
	/// amount.
	/// </summary>
	public int damageToPrevent = -1;
	public bool preventAttack = true;
	public bool preventAbility = true;
	public bool removeAfterCombat;
	public bool removeAtEndOfPhase;
	public bool suicide;

	List<Card> protectedCards = new List<Card>();
	CombatPhase combatPhaseToRemove;

	public FullDamagePrevention()
	{
	}

	void Start() 
	{
		// Listeners are picked from the flags at start, so changing the flags later has no effect.
		NotificationCenter.AddListener(this, Notification.ROUND_ENDED);
		if(removeAfterCombat)
		{
			NotificationCenter.AddListener(this, Notification.COMBAT_PHASE_STARTED);
		}
		if(removeAtEndOfPhase)
		{
			NotificationCenter.AddListener(this, Notification.COMBAT_PHASE_ENDED);
		}
	}
	void OnDestroy()
	{
		NotificationCenter.RemoveListener(this);
	}
	public override void StartAbility() 
	{
		base.StartAbility ();
		if(targetOtherTroopsInLane) 
		{
			LaneSlot slot = card.container as LaneSlot;
			ItemCard item = card as ItemCard;
			Card lastTroop = null;
			// Walks the lane troop by troop until NextTroop returns nothing, leaving out the
			// item's own wearer.
			do
			{
				// get all the cards in the lane
				lastTroop = slot.lane.NextTroop(lastTroop);
				if(lastTroop && lastTroop != item.equipee) 
				{
					targets.Add(lastTroop);
				}
			} while(lastTroop);
		}
		else if(targetEquipee) 
		{
			ItemCard item = card as ItemCard;
			targets.Add(item.equipee);
		}
	}

	public override void Resolve(Card[] targets, int optionalParameter)
	{
		if(targets != null) 
		{
			foreach(Card c in targets) 
			{
				// Every protected card is tracked so Clear can unhook the handler later.
				c.OnBeforeTakeDamage += OnBeforeTakeDamage;
				protectedCards.Add (c);
			}
			if(removeAtEndOfPhase) 
			{
				// this will gets set later
				if(Game.combatPhase == CombatPhase.REVEAL)
				{
					combatPhaseToRemove = CombatPhase.REVEAL;
				}
				// if we are in reaction phase, then use advancement
				if(Game.combatPhase == CombatPhase.REACTION)
				{
					combatPhaseToRemove = CombatPhase.ADVANCEMENT;
				}
			}
		}
		base.Resolve (targets, optionalParameter);
	}

	bool OnBeforeTakeDamage(ProcCtx ctx) 
	{
		// if we are only preventing ability damage then we will ignore combat
		if(ctx.isCombatDmg && !preventAttack) 
		{
			return false;
		}
		if(!ctx.isCombatDmg && !preventAbility)
		{
			return false;
		}
		// if we are targetting hives only, then ignore everything else
		if(targetOtherTroopsInLane || targetEquipee)
		{
			if(ctx.source && ctx.source.type != CardType.HIVE) 
			{
				return false;
			}
		}

		// no longer infinite, remove the buffs!
		ctx.target.OnBeforeTakeDamage -= OnBeforeTakeDamage;
		protectedCards.Remove(ctx.target);
		
		if(PhotonNetwork.isMasterClient)
		{
			if(damageToPrevent == -1) 
			{
				ctx.damage = 0;// no damage
				ctx.excessDamage = 0;
			}
			else 
			{
				// insomniac
				int amountToPrevent = damageToPrevent != -99 ? damageToPrevent : Game.wave;
				// we still need to allow damage through
				int prevented = 0;
				// Excess damage is prevented first and whatever amount is left then reduces the
				// main damage. Example: prevent 3 against 2 excess and 4 damage leaves 0 excess
				// and 3 damage.
				if(ctx.excessDamage > 0) 
				{
					int prevent = Mathf.Min(ctx.excessDamage, amountToPrevent);
					ctx.excessDamage -= prevent;
					prevented += prevent;
				}
				// check if we still have damage to prevent
				if(amountToPrevent > prevented) 
				{
					int prevent = Mathf.Min(ctx.damage, amountToPrevent - prevented);
					ctx.damage -= prevent;
				}
			}
			if(suicide) 
			{
				// A suicide shield destroys its own card once it has blocked a hit.
				card.damage = card.hp;// destroy this card!
			}

			if(removeAtEndOfPhase) 
			{
				// Once a hit is blocked, removal moves to the end of the current phase.
				combatPhaseToRemove = Game.combatPhase;
			}
		}
		// stop the damage from getting to the card
		if(fx)
		{
			fx.Play(ctx.target, ctx.source);
		}
		// Returns false in every case.
		return false;
	}

	public override bool CanTarget(Card card)
	{
		// we can't prevent ourselves from taking damage
		if(card == this.card)
		{
			return false;
		}
		return base.CanTarget(card);
	}

	#region IEventListener implementation
	public void Notify (Notification n, object data)
	{
		if(n == Notification.ROUND_ENDED) 
		{
			Clear();
		}
		if(removeAfterCombat && n == Notification.COMBAT_PHASE_STARTED) 
		{
			CombatPhase p = (CombatPhase)data;
			// With removeAfterCombat, the shield clears when the reaction phase starts.
			if(p == CombatPhase.REACTION) 
			{
				Clear();
			}
		}
		if(n == Notification.COMBAT_PHASE_ENDED && combatPhaseToRemove != CombatPhase.NONE) 
		{
			CombatPhase p = (CombatPhase)data;
			if(p == combatPhaseToRemove) 
			{
				Clear();
				// NONE means no removal is pending.
				combatPhaseToRemove = CombatPhase.NONE;
			}
		}
	}

	void Clear ()
	{
		foreach(Card c in protectedCards) 
		{
			c.OnBeforeTakeDamage -= OnBeforeTakeDamage;
		}
		protectedCards.Clear();
	}
	#endregion
}
