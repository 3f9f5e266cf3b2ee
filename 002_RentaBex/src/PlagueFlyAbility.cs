/// <summary>
/// Multiplies base damage by 1 plus the number of lane slots whose first card is a living TROOP.
/// Example: two such slots and damage 2 give 2 × 3 = 6.
/// </summary>
public class PlagueFlyAbility : TriggerBaseDmg
{
	private int originalDmg;

	private void Awake()
	{
		originalDmg = damage;
	}

	public override void Resolve(Card[] targets, int optionalParameter)
	{
		// Resets damage to the value saved in Awake, so the previous multiplied value does not
		// compound.
		damage = originalDmg;
		HiveContainer hiveContainer = base.card.container as HiveContainer;
		if (!hiveContainer)
		{
			hiveContainer = base.card.previousContainer as HiveContainer;
		}
		DivisionLane lane = hiveContainer.lane;
		int multiplier = 1;
		foreach (LaneSlot nortecSlot in lane.nortecSlots)
		{
			if (nortecSlot[0] && nortecSlot[0].type == CardType.TROOP && nortecSlot[0].IsAlive)
			{
				multiplier++;
			}
		}
		damage *= multiplier;
		base.Resolve(targets, optionalParameter);
	}
}
