/*
 * Consumes a troop from its division's trash to grow. Resolve reads the found troop's cost, power
 * or HP, as troopParameter chooses, and sets it as the power and/or HP bonus. When dealDamage is
 * set, it also copies the amount into the damage of each TriggeredDamageAbility on the card. It
 * then burns the troop and buffs its own card, highlighting the burned troop.
 */
using System.Collections.Generic;

public class GraveTitanTarantulaAbility : BuffAbility
{
	public enum TroopParameter
	{
		Cost,
		Power,
		HP
	}

	public TroopParameter troopParameter;

	public bool gainPower = true;

	public bool gainHP = true;

	public bool dealDamage;

	private Card troop;

	public override void Resolve(Card[] targets, int optionalParameter)
	{
		HiveContainer hiveContainer = base.card.container as HiveContainer;
		if (!hiveContainer)
		{
			UnityEngine.Debug.LogError("Cant find container");
			return;
		}
		troop = null;
		// Each match overwrites troop, so the last TROOP in trash order wins. A trash with no
		// troop ends Resolve before any change.
		foreach (Card card in hiveContainer.lane.Division.deck.trash)
		{
			if (card.type == CardType.TROOP)
			{
				troop = card;
			}
		}
		if (!troop)
		{
			return;
		}
		int amount = 0;
		switch (troopParameter)
		{
		case TroopParameter.Cost:
			amount = troop.cost;
			break;
		case TroopParameter.Power:
			amount = troop.power;
			break;
		case TroopParameter.HP:
			amount = troop.hp;
			break;
		}
		if (gainPower)
		{
			powerBonus = amount;
		}
		if (gainHP)
		{
			hpBonus = amount;
		}
		if (dealDamage)
		{
			foreach (Ability triggeredAbility in base.card.triggeredAbilities)
			{
				if (triggeredAbility is TriggeredDamageAbility)
				{
					(triggeredAbility as TriggeredDamageAbility).damage = amount;
				}
			}
		}
		troop.Burn();
		base.Resolve(new Card[1] { base.card }, optionalParameter, new Card[1] { troop });
	}

	public override void LogAbilityAfterResolve(IList<Card> targets = null, int optionalParameter = 0)
	{
		base.LogAbilityAfterResolve(new Card[1] { troop }, optionalParameter);
	}
}
