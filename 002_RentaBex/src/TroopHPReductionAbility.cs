public class TroopHPReductionAbility : TriggeredAbility
{
	public int hp = 1;		// How many hp to leave the next troop with

	public override void Resolve(Card[] targets, int optionalParameter)
	{
		// Only a card sitting in a hive container has a lane to search, so anywhere else this does
		// nothing.
		HiveContainer hive = card.container as HiveContainer;
		if ( hive == null ) {
			return;
		}

		Card troop = hive.lane.NextTroop();
		
		if ( troop == null ) {
			return;
		}
		
		// Sets damage so that exactly hp remain, for example hp 7 and hp field 1 gives damage 6.
		troop.damage = troop.hp - hp;

		base.Resolve(new Card[] { troop }, optionalParameter);
	}
}
