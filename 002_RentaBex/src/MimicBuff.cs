/*
 * Copies a troop's power. Resolve takes up to four NextTroop steps to find the first TROOP in its
 * lane, sets powerBonus to that troop's power, moves the troop into slot 3 and buffs its own card.
 */
using UnityEngine;

public class MimicBuff : BuffAbility
{
	public override void Resolve(Card[] targets, int optionalParameter)
	{
		if (Exhausted)
		{
			return;
		}
		HiveContainer hiveContainer = base.card.container as HiveContainer;
		if (!hiveContainer)
		{
			Debug.LogError("Cant find container");
			return;
		}
		Troop troop = null;
		Card prev = null;
		for (int i = 0; i < 4; i++)
		{
			prev = hiveContainer.lane.NextTroop(prev);
			if (!prev)
			{
				break;
			}
			if (prev.type == CardType.TROOP)
			{
				troop = prev as Troop;
				break;
			}
		}
		if (!troop)
		{
			return;
		}
		powerBonus = troop.power;
		hiveContainer.lane.nortecSlots[3].AddCard(troop);
		base.Resolve(new Card[1] { base.card }, optionalParameter);
	}
}
