/// <summary>
/// Resolves the buff on the first target only.
/// </summary>
public class LeechAbility : BuffAbility
{
	public override void Resolve(Card[] targets, int optionalParameter)
	{
		base.Resolve(new Card[1] { targets[0] }, optionalParameter);
	}
}
