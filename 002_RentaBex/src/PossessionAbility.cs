/*
 * Brings the dead card at target index 1 onto this card's side. It is resurrected and stripped of
 * equipment unless keepsEquipment is set, then added to this card's container (or the previous one
 * when in limbo). If troopBuff passes its weather check, the card also gets a self-destroying copy
 * of that buff.
 */
using UnityEngine;

public class PossessionAbility : TriggeredAbility
{
	public bool keepsEquipment;

	public BuffAbility troopBuff;

	public override void Resolve(Card[] targets, int optionalParameter)
	{
		Card possessed = targets[1];
		possessed.Ressurect();
		if (!keepsEquipment)
		{
			Troop troop = possessed as Troop;
			if (troop)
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
		CardContainer destination = ((card.container.type != ContainerType.LIMBO) ? card.container : card.previousContainer);
		destination.AddCard(possessed);
		if (troopBuff && troopBuff.CheckWeather())
		{
			BuffAbility buffAbility = Object.Instantiate(troopBuff);
			buffAbility.card = possessed;
			buffAbility.autoDestroy = true;
			buffAbility.Resolve(new Card[1] { possessed }, optionalParameter);
		}
		base.Resolve(new Card[1] { possessed }, optionalParameter);
	}
}
