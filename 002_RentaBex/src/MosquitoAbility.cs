/// <summary>
/// Buffs the first target only, and only while its own card is not dead.
/// </summary>
public class MosquitoAbility : BuffAbility
{
	public override void Resolve(Card[] targets, int optionalParameter)
	{
		if (!base.card.IsDead)
		{
			base.Resolve(new Card[1] { targets[0] }, optionalParameter);
		}
	}
}
