/// <summary>
/// Buffs the troop equipping this item with +2 power at night and +0 otherwise.
/// </summary>
public class CamoSkinBuff : BuffAbility {

	public override void Resolve(Card[] targets, int optionalParameter) {

		ItemCard itemCard = (ItemCard)card;
		targets = new Card[1];
		targets[0] = itemCard.equipee;

		powerBonus = Game.currentWeather.IsNight() ? 2 : 0;

		base.Resolve(targets, optionalParameter);
	}
}
