/// <summary>
/// A buff that passes its trigger on only for its own revealed card, and applies to the first
/// target only.
/// </summary>
public class JuggernautBuffAbility : BuffAbility
{
	public override void Resolve(Card[] targets, int optionalParameter)
	{
		base.Resolve(new Card[1] { targets[0] }, optionalParameter);
	}

	protected override bool OnTriggered(object data, Notification n)
	{
		if (!base.card.revealed)
		{
			return false;
		}
		if ((data as PhotonView).GetComponent<Card>() == base.card)
		{
			return base.OnTriggered(data, n);
		}
		return false;
	}
}
