/// <summary>
/// Resurrects its own card at a set HP and, if shiftBack is set, removes it and adds it again to
/// the same container.
/// </summary>
public class RessurectionAbility : TriggeredAbility
{
	public bool shiftBack;

	public int ressurectionHP = 1;

	public override void Resolve(Card[] targets, int optionalParameter)
	{
		Card[] selfTarget = new Card[1];
		selfTarget[0] = base.card;
		base.card.Ressurect();
		if (ressurectionHP > 0)
		{
			// Example: hp 5 and ressurectionHP 1 set damage to 4, leaving 1 HP. A value of zero or
			// less clears all damage.
			base.card.damage = base.card.hp - ressurectionHP;
		}
		else
		{
			base.card.damage = 0;
		}
		if (shiftBack)
		{
			CardContainer container = base.card.container;
			container.RemoveCard(base.card);
			container.AddCard(base.card);
		}
		base.Resolve(selfTarget, optionalParameter);
	}
}
