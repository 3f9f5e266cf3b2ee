/// <summary>
/// Resolve remembers the card's hive container and hooks two handlers to the card. On reveal, the
/// top card of hive deck 1 is added to that container; on kill, the killed target is burned.
/// </summary>
public class TunnelWormAbility : TriggeredAbility
{
	private HiveContainer container;

	public override void Resolve(Card[] targets, int optionalParameter)
	{
		container = card.container as HiveContainer;
		card.OnReveal += RevealHandler;
		card.OnKill += KillHandler;
		base.Resolve(targets, optionalParameter);
	}

	protected bool RevealHandler(ProcCtx ctx)
	{
		CardIDContainer hiveDeck = Game.hiveDecks[1];
		Card topCard = hiveDeck.GetTopCard();
		container.AddCard(topCard);
		Log("[C_FULL]'s ability triggered");
		return true;
	}

	protected bool KillHandler(ProcCtx ctx)
	{
		Log("[C_FULL]'s ability burned [T_FULL]", new Card[1] { ctx.target });
		ctx.target.Burn();
		return true;
	}
}
