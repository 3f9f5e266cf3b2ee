public class BuffPerTroopAbility : BuffAbility 
{
	int troopCount;
	int lastCount;
	public BuffPerTroopAbility()
	{
	}
	public override void Resolve(Card[] targets, int optionalParameter)
	{
		troopCount = CountTroops();
		// Nothing is rebuilt while the troop count stays the same.
		if(troopCount == lastCount)
		{
			return;
		}
		ClearBuff();// remove existing limit
		if(troopCount == 0) { lastCount = 0; return; }	// no troop, no buff: a zero factor would lose the per-troop bonus

		// after we have removed the limit, we will multiple the bonus
		powerBonus *= troopCount;
		hpBonus *= troopCount;
		armorBonus *= troopCount;

		lastCount = troopCount;
		base.Resolve(new Card[]{card}, optionalParameter);
	}
	int CountTroops() 
	{
		HiveContainer container = card.container as HiveContainer;
		if(!container) 
		{
			container = card.previousContainer as HiveContainer;
		}
		DivisionLane lane = container.lane;
		int count = 0;
		foreach(LaneSlot slot in lane.nortecSlots) 
		{
			// the default division lane has trash in it
			// so we need to initialize to the null card!
			if(slot[0] && slot[0].type == CardType.TROOP
			   && slot[0].IsAlive)
			{
				count++;
			}
		}
		return count;
	}

	protected override bool OnTriggered(object data, Notification n)
	{
		// dont trigger if there is no number of troops change
		if(!card.revealed)
		{
			return false;
		}
		if(troopCount == CountTroops()) 
		{
			return false;
		}
		return base.OnTriggered (data, n);
	}

	protected override void Buff (Card c)
	{
		base.Buff (c);
	}
	
	protected override void RemoveBuff (Card c)
	{	
		base.RemoveBuff(c);
		if(lastCount > 0) 
		{ 
			// Divides by the last count to return the bonuses to their per-troop values.
			powerBonus /= lastCount;
			hpBonus /= lastCount;
			armorBonus /= lastCount;
		}
	}
}
