/// <summary>
/// Deals damage equal to the cost of the last troop in its division's trash, ends the combat view,
/// burns that troop and logs it. With no hive container or no such troop, nothing happens.
/// </summary>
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
		Card troop = null;
		foreach (Card trashed in hiveContainer.lane.Division.deck.trash)
		{
			if (trashed.type == CardType.TROOP)
			{
				troop = trashed;
			}
		}
		if (!troop)
		{
			return;
		}
		damage = troop.cost;
		GameController.instance.EndCombatView();
		troop.Burn();
		Log("[C_FULL]'s ability burned [T_FULL] from discard pile", new Card[1] { troop });
		base.Resolve(targets, optionalParameter, new Card[1] { troop });
	}
}
