/*
 * Calls two cards from hive deck 2 into its container and trashes itself. This happens after an
 * overrun, or when lastCombat.nortecAttacks is set and the card is still alive.
 */
using UnityEngine;

public class SwarmCallerAbility : TriggeredAbility
{
	private bool overrun;

	protected override void Start()
	{
		base.Start();
		card.OnOverrun += ProcHandler;
	}

	public override void Resolve(Card[] targets, int optionalParameter)
	{
		if (overrun || (card.lastCombat != null && card.lastCombat.nortecAttacks && card.IsAlive))
		{
			CardIDContainer hiveDeck = Game.hiveDecks[2];
			card.container.AddCard(hiveDeck.GetTopCard());
			card.container.AddCard(hiveDeck.GetTopCard());
			base.Resolve(targets, optionalParameter);
			card.Trash();
		}
	}

	protected override bool ProcHandler(ProcCtx ctx)
	{
		// An ON_BASE_DAMAGE proc latches overrun, and nothing here clears it.
		if (ctx.type == ProcType.ON_BASE_DAMAGE)
		{
			overrun = true;
		}
		return base.ProcHandler(ctx);
	}
}
