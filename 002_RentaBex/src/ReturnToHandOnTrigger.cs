using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Returns the triggering card and/or its equipment to this card's owner's hand, filtered by
/// allowedTraits when that list is not empty.
/// </summary>
public class ReturnToHandOnTrigger : TriggeredAbility {
	public List<ItemTrait> allowedTraits = new List<ItemTrait>();
	public bool returnTriggerCard;

	public override void PrePlay (Card[] targets)
	{
		GameController.FullZoom(targets[0].view, false);
		base.PrePlay (targets);
	}

	public override void Resolve (Card[] targets, int optionalParameter)
	{
		GameController.FullZoom(null, true);

		// A zero or negative optionalParameter makes the trigger resolve without moving any cards.
		if(PhotonNetwork.isMasterClient && optionalParameter > 0) {
			foreach(Card target in targets) {
				this.card.owner.hand.AddCard(target);
			}
		}

		base.Resolve (targets, optionalParameter);
	}

	protected override bool OnTriggered (object data, Notification n)
	{
		// The notification data is expected to be the PhotonView of the card that caused the
		// trigger.
		Card dmgSource = ((PhotonView) data).GetComponent<Card>();
		List<Card> toBeReturned = new List<Card>();

		// With a trait filter, a triggering card that is not an item is never returned itself.
		if(returnTriggerCard) {
			// in case this trigger was filtered based on the traits the unit has
			if(this.allowedTraits.Count > 0) {
				// only trigger for valid card types
				if(dmgSource.type == CardType.ITEM) {

					ItemCard item = dmgSource as ItemCard;
					foreach(ItemTrait t in item.traits) {
						if(this.allowedTraits.Contains(t)) {
							toBeReturned.Add(item);
							break;
						}
					}
				}

			}
			else toBeReturned.Add(dmgSource);
		}

		// also return the equipment
		if(dmgSource.type == CardType.TROOP) {
			Troop troopCard = dmgSource as Troop;
			foreach(ItemCard equipment in troopCard.equipment) {
				// in case this trigger was filtered based on the traits the unit has
				if(this.allowedTraits.Count > 0) {


					foreach(ItemTrait t in equipment.traits) {
						if(this.allowedTraits.Contains(t)) {
							toBeReturned.Add(equipment);
							break;
						}
					}

				}
				else toBeReturned.Add(equipment);
			}
		}

		// Without at least one card to return, the trigger does not fire.
		if(toBeReturned.Count > 0) {
			this.targets = toBeReturned;
			return base.OnTriggered (data, n);
		}

		return false;
	}
}
