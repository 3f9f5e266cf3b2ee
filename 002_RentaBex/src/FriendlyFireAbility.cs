/*
 * Makes the front troop of its lane attack the troop behind it for the front troop's power. With
 * no second troop, that power hits the base if canDamageBase is set and the front troop itself if
 * selfAttack is set; with both set, both happen. An empty lane does nothing, and base Resolve is
 * not called here.
 */
using UnityEngine;

public class FriendlyFireAbility : TriggeredAbility
{
	public bool selfAttack;

	public bool canDamageBase = true;

	public override void Resolve(Card[] targets, int optionalParameter)
	{
		HiveContainer hiveContainer = base.card.container as HiveContainer;
		if (!hiveContainer)
		{
			hiveContainer = base.card.previousContainer as HiveContainer;
		}
		if (!hiveContainer)
		{
			Debug.LogError("HiveContainer not found", this);
			return;
		}
		Card frontTroop = hiveContainer.lane.NextTroop();
		if (!frontTroop)
		{
			return;
		}
		Card nextTroop = hiveContainer.lane.NextTroop(frontTroop);
		if (nextTroop)
		{
			nextTroop.TakeDamage(frontTroop, frontTroop.power);
			frontTroop.view.StartCoroutine(frontTroop.view.AnimateAttack(nextTroop.view));
		}
		else
		{
			if (canDamageBase)
			{
				Game.DealBaseDamage(frontTroop.power);
				frontTroop.view.StartCoroutine(frontTroop.view.AnimateAttack(null));
			}
			if (selfAttack)
			{
				frontTroop.TakeDamage(frontTroop, frontTroop.power);
				frontTroop.view.StartCoroutine(frontTroop.view.AnimateAttack(null));
			}
		}
	}
}
