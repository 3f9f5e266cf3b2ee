/// <summary>
/// Punishes a card that uses an ability while this card is revealed and alive. OnTriggered stores
/// the acting troop, or an acting item's equipee, in cardToDamage and forwards the trigger. Resolve
/// then passes only that stored card to the base damage resolve and clears it.
/// </summary>
public class DeathShriekerAbility : DmgOnTrigger
{
	private Card cardToDamage;

	public bool triggerOnTroopAbility = true;

	public bool triggerOnItemAbility = true;

	public override void Resolve(Card[] targets, int optionalParameter)
	{
		if (cardToDamage)
		{
			base.Resolve(new Card[1] { cardToDamage }, optionalParameter);
		}
		cardToDamage = null;
	}

	protected override bool OnTriggered(object data, Notification n)
	{
		if (!base.card.revealed)
		{
			return false;
		}
		if (base.card.IsDead)
		{
			return false;
		}
		object[] payload = (object[])data;
		Card actingCard = (payload[0] as PhotonView).GetComponent<Card>();
		// Only an index of -1 goes on; any other value returns early.
		int abilityIndex = (int)payload[1];
		if (abilityIndex != -1)
		{
			UnityEngine.Debug.Log("Not a active ability");
			return false;
		}
		if (actingCard.activeAbility is PulsarEnemyReplace)
		{
			UnityEngine.Debug.Log("DeathShrieker: It's a Pulsar replacement!");
			if (actingCard.activeAbility.targets.Contains(base.card))
			{
				return false;
			}
		}
		if (triggerOnTroopAbility && actingCard.type == CardType.TROOP)
		{
			cardToDamage = actingCard;
			base.OnTriggered(data, n);
		}
		else if (triggerOnItemAbility && actingCard.type == CardType.ITEM)
		{
			cardToDamage = (actingCard as ItemCard).equipee;
			base.OnTriggered(data, n);
		}
		return false;
	}
}
