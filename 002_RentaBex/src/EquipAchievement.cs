/*
 * Counts cards the local player plays that leave a troop with at least three pieces of equipment.
 * This is either an equipment item whose equipee then holds three or more, or a troop that already
 * carries three or more.
 */
using UnityEngine;

public class EquipAchievement : Achievement
{
    protected override void Awake()
    {
        notification = Notification.CARD_PLAYED;
        base.Awake();
    }

    public override void Notify(Notification n, object data)
    {
        var pv = (PhotonView)data;
        var card = pv.GetComponent<Card>();

        if (!card.owner || !card.owner.controller)
            return;

        if (card.owner.controller.IsMe)
        {
            if (card.type == CardType.ITEM)
            {
                // ITEM cards are cast to ItemCard and TROOP cards to Troop, so each card type must
                // use that class.
                var itemCard = card as ItemCard;
                if (itemCard.IsEquipment && itemCard.equipee && itemCard.equipee.equipment.Count >= 3)
                {
                    base.Notify(n, data);
                }
            }

            if (card.type == CardType.TROOP)
            {
                var troop = card as Troop;
                if (troop.equipment.Count >= 3)
                {
                    base.Notify(n, data);
                }
            }
        }
    }
}
