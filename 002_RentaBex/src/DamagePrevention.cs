/// <summary>
/// On the master client, gives each target damage prevention equal to this card's power or
/// damagePrevented, plus Game.wave when addWave is set, plus the weather bonus. For example, 2 on
/// wave 3 with addWave and no bonus gives 5. With canTargetSelf false, this card and its equipee
/// cannot be targeted.
/// </summary>
public class DamagePrevention : Ability
{
	public bool addWave;
	public bool useTroopPower;
	public int damagePrevented = 2;
	public WeatherBonus weatherBonus;

	public bool canTargetSelf = true;
	
	public override void Resolve(Card[] targets, int optionalParameter)
	{
		if ( PhotonNetwork.isMasterClient ) {
			int damageDiscounted = useTroopPower ? card.power : damagePrevented;
			if(addWave) {
				damageDiscounted += Game.wave;
			}

			damageDiscounted += weatherBonus.CurrentBonus;

			foreach (Card t in targets) {
				t.DamagePrevention(damageDiscounted, card);
			}
		}
		base.Resolve(targets, optionalParameter);
	}

	public override bool CanTarget(Card card) {
		if ( !canTargetSelf ) {
			if ( card == this.card ) {
				return false;
			}
			
			ItemCard mySelf = this.card as ItemCard;
			if (mySelf && mySelf.equipee == card) {
				return false;
			}
		}
		return base.CanTarget(card);
	}
}
