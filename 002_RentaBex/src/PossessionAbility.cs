using UnityEngine;

public class PossessionAbility : TriggeredAbility
{
	public bool keepsEquipment;

	public BuffAbility troopBuff;

	public override void Resolve(Card[] targets, int optionalParameter)
	{
		Card card = targets[1];
		card.Ressurect();
		if (!keepsEquipment)
		{
			Troop troop = card as Troop;
			if ((bool)troop)
			{
				troop.UnequipAll();
			}
			else
			{
				Debug.LogError("Target isn't a troop");
			}
		}
		else
		{
			Debug.LogWarning("Problems for equipment");
		}
		CardContainer cardContainer = ((base.card.container.type != ContainerType.LIMBO) ? base.card.container : base.card.previousContainer);
		cardContainer.AddCard(card);
		if ((bool)troopBuff && troopBuff.CheckWeather())
		{
			BuffAbility buffAbility = Object.Instantiate(troopBuff);
			buffAbility.card = card;
			buffAbility.autoDestroy = true;
			buffAbility.Resolve(new Card[1] { card }, optionalParameter);
		}
		base.Resolve(new Card[1] { card }, optionalParameter);
	}
}
