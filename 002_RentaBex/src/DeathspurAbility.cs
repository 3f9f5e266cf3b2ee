/// <summary>
/// Fires only while its revealed, living card is in combat and has fought at least once this round.
/// Resolve repeats that check, and after dealing damage the card trashes itself.
/// </summary>
public class DeathspurAbility : BaseDamageAbility
{
	public override void Resolve(Card[] targets, int optionalParameter)
	{
		if (base.card.IsAlive && base.card.revealed && Game.CardsInCombat.Contains(base.card) && base.card.combatsThisRound > 0)
		{
			base.Resolve(targets, optionalParameter);
			base.card.Trash();
		}
	}

	protected override bool OnTriggered(object data, Notification n)
	{
		if (base.card.IsAlive && base.card.revealed && Game.CardsInCombat.Contains(base.card) && base.card.combatsThisRound > 0)
		{
			return base.OnTriggered(data, n);
		}
		return false;
	}
}
