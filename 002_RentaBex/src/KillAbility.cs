/// <summary>
/// On the master client, damages each target other than its own card by that target's current HP
/// plus its armor value.
/// </summary>
public class KillAbility : TriggeredAbility
{
	public override void Resolve(Card[] targets, int optionalParameter)
	{
		if (PhotonNetwork.isMasterClient)
		{
			foreach (Card target in targets)
			{
				if (target != base.card)
				{
					target.TakeDamage(base.card, target.currentHP + target.armorValue, false);
				}
			}
		}
		base.Resolve(targets, optionalParameter);
	}
}
