/// <summary>
/// Sets damage to the number of item and troop cards, across all divisions' lane slots, that carry
/// any of traitsToSearch; each card counts once however many traits it matches. It then resolves as
/// direct damage.
/// </summary>
public class DamagePerCardInPlay : DirectDamage
{
	public ItemTrait[] traitsToSearch;

	override public void Resolve(Card[] targets, int optionalParameter) {
		damage = 0;
		foreach (Division d in Game.instance.orderedDivisions) {
			foreach (LaneSlot ls in d.lane.nortecSlots) {
				foreach (Card c in ls.cards) {
					if ( c.type != CardType.ITEM && c.type != CardType.NORTEC_TROOP ) {
						continue;
					}
					
					NortecCard nc = (NortecCard)c;
					foreach (ItemTrait searchTrait in traitsToSearch) {
						if ( nc.traits.Contains(searchTrait) ) {
							damage++;
							break;
						}
					}
				}
			}
		}
		base.Resolve(targets, optionalParameter);
	}
}
