public class DeathShriekerAbility : DmgOnTrigger
{
	private Card cardToDamage;

	public bool triggerOnTroopAbility = true;

	public bool triggerOnItemAbility = true;

	public override void Resolve(Card[] targets, int optionalParameter)
	{
		// cardToDamage is set in OnTriggered; Resolve with no stored card does nothing but clear
		// it.
		if ((bool)cardToDamage)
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
		// The data is expected as [PhotonView of the acting card, ability index]; only index -1,
		// the active ability, passes.
		object[] array = (object[])data;
		Card component = (array[0] as PhotonView).GetComponent<Card>();
		int num = (int)array[1];
		if (num != -1)
		{
			UnityEngine.Debug.Log("Not a active ability");
			return false;
		}
		if (component.activeAbility is PulsarEnemyReplace)
		{
			UnityEngine.Debug.Log("DeathShrieker: It's a Pulsar replacement!");
			// A Pulsar replacement that targets this card itself does not trigger the shriek.
			if (component.activeAbility.targets.Contains(base.card))
			{
				return false;
			}
		}
		if (triggerOnTroopAbility && component.type == CardType.TROOP)
		{
			cardToDamage = component;
			base.OnTriggered(data, n);
		}
		else if (triggerOnItemAbility && component.type == CardType.ITEM)
		{
			// For items, the damage goes to the troop that carries the item.
			cardToDamage = (component as ItemCard).equipee;
			base.OnTriggered(data, n);
		}
		// Always false, because triggering is started by the base OnTriggered calls above.
		return false;
	}
}
