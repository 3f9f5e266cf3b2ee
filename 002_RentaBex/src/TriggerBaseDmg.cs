/// <summary>
/// Deals damage to the base when the value is above zero, then resolves with only the second
/// target.
/// </summary>
public class TriggerBaseDmg : TriggeredAbility
{
	public int damage;

	public override void Resolve(Card[] targets, int optionalParameter)
	{
		if (damage > 0)
		{
			if (fx)
			{
				fx.PlayOnBase(card);
			}
			Game.DealBaseDamage(damage);
		}
		base.Resolve(new Card[1] { targets[1] }, optionalParameter);
	}
}
