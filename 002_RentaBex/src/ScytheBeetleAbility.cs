public class ScytheBeetleAbility : TriggeredDamageAbility
{
	public override void Resolve(Card[] targets, int optionalParameter)
	{
		HiveContainer hiveContainer = base.card.container as HiveContainer;
		if (!hiveContainer)
		{
			UnityEngine.Debug.LogError("Cant find container");
			return;
		}
		Card card = null;
		foreach (Card card2 in hiveContainer.lane.Division.deck.trash)
		{
			if (card2.type == CardType.TROOP)
			{
				card = card2;
			}
		}
		if (!card)
		{
			return;
		}
		// Damage equals the cost of the last troop in the trash, which is then burned.
		damage = card.cost;
		GameController.instance.EndCombatView();
		card.Burn();
		Log("[C_FULL]'s ability burned [T_FULL] from discard pile", new Card[1] { card });
		base.Resolve(targets, optionalParameter, new Card[1] { card });
	}
}
