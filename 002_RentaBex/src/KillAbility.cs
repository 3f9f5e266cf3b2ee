public class KillAbility : TriggeredAbility
{
	public override void Resolve(Card[] targets, int optionalParameter)
	{
		if (PhotonNetwork.isMasterClient)
		{
			foreach (Card card in targets)
			{
				if (card != base.card)
				{
					// Damage of current HP plus armor is enough to kill; this card never targets
					// itself.
					card.TakeDamage(base.card, card.currentHP + card.armorValue, false);
				}
			}
		}
		base.Resolve(targets, optionalParameter);
	}
}
