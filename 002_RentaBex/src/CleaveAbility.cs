/*
 * Deals splash damage along a lane, at most once per fight. Resolve starts from the card at target
 * index 1, follows lane.NextTroop up to extraTargets steps and damages everything it reaches, then
 * sets alreadyTriggered. ProcHandler refuses further procs while that flag is set. Notify clears
 * the flag on COMBAT_FIGHT_ENDED, the notification that Start registers for.
 */
using System.Collections.Generic;
using System.Linq;

public class CleaveAbility : TriggeredAbility, IEventListener
{
	public int extraTargets = 1;

	public int damage;

	public bool hitsFirstTarget;

	private bool alreadyTriggered;

	protected override void Start()
	{
		base.Start();
		NotificationCenter.AddListener(this, Notification.COMBAT_FIGHT_ENDED);
	}

	public override void Resolve(Card[] targets, int optionalParameter)
	{
		// Index 1 is the starting card. When hitsFirstTarget is false it is only a starting point,
		// and only the cards after it take damage.
		Card card = targets[1];
		DivisionLane lane = ((HiveContainer)base.card.container).lane;
		List<Card> hitCards = new List<Card>();
		// A zero damage setting falls back to the card's current power on each trigger; the field
		// itself is left as set.
		int damage = this.damage;
		if (damage == 0)
		{
			damage = base.card.power;
		}
		if (hitsFirstTarget)
		{
			hitCards.Add(card);
		}
		for (int i = 0; i < extraTargets; i++)
		{
			card = lane.NextTroop(card);
			if (!card)
			{
				break;
			}
			// Every card in the reached troop's container is hit, not only the troop.
			hitCards.AddRange(card.container.cards);
		}
		alreadyTriggered = true;
		foreach (Card hitCard in hitCards)
		{
			hitCard.TakeDamage(base.card, damage, true, true);
		}
		base.Resolve(hitCards.ToArray(), optionalParameter);
	}

	protected override bool ProcHandler(ProcCtx ctx)
	{
		if (alreadyTriggered)
		{
			return false;
		}
		return base.ProcHandler(ctx);
	}

	public override void Notify(Notification n, object data)
	{
		if (n == Notification.COMBAT_FIGHT_ENDED)
		{
			alreadyTriggered = false;
		}
		base.Notify(n, data);
	}
}
