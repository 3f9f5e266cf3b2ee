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
		// The front troop strikes the troop behind it using its own power.
		Card card = hiveContainer.lane.NextTroop();
		if (!card)
		{
			return;
		}
		Card card2 = hiveContainer.lane.NextTroop(card);
		if ((bool)card2)
		{
			card2.TakeDamage(card, card.power);
			card.view.StartCoroutine(card.view.AnimateAttack(card2.view));
		}
		else
		{
			// With no second troop, the front troop hits the base, itself, both or neither,
			// depending on the flags.
			if (canDamageBase)
			{
				Game.DealBaseDamage(card.power);
				card.view.StartCoroutine(card.view.AnimateAttack(null));
			}
			if (selfAttack)
			{
				card.TakeDamage(card, card.power);
				card.view.StartCoroutine(card.view.AnimateAttack(null));
			}
		}
	}
}
