using UnityEngine;

public class BlowbackPulsarShieldAbility : BuffAbility
{
	public int returnDamage = 1;
	public AbilityEffect damageEffect = null;

	public override void Resolve(Card[] targets, int optionalParameter)
	{
		try
		{
			LaneSlot slot = targets[0].container as LaneSlot;
			DivisionLane lane = slot.lane;
			
			// The buff spreads from the first target to every card in that target's lane.
			this.targets = new System.Collections.Generic.List<Card>();
			
			foreach (LaneSlot s in lane.nortecSlots)
			{
				foreach (Card c in s)
				{
					this.targets.Add(c);
				}
			}

			base.Resolve(this.targets.ToArray(), optionalParameter);
		}
		catch (System.Exception e)
		{
			Debug.LogException(e);
		}
	}

	protected override void Buff(Card c)
	{
		base.Buff(c);

		// Only a card the buff recorded is un-buffed later, so only that one gets the handler.
		if (buffedCards.Contains(c))
			c.OnTakeDamage += OnTakeDamage;
	}

	protected override void RemoveBuff(Card c)
	{
		// The base strips every copy of a card buffed twice, so each copy's handler goes too.
		int copies = buffedCards.FindAll(b => b == c).Count;
		base.RemoveBuff(c);

		for (int i = 0; i < copies; i++)
			c.OnTakeDamage -= OnTakeDamage;
	}

	bool OnTakeDamage(ProcCtx ctx)
	{
		if (ctx.damage > 0)
		{
			if (PhotonNetwork.isMasterClient)
			{
				// Only the master client applies the return damage, so it happens once; the visual
				// effect still plays on every client.
				ctx.source.TakeDamage(card, returnDamage);
			}

			if (damageEffect)
			{
				damageEffect.Play(ctx.source, ctx.target);
			}
		}

		return true;
	}
}
