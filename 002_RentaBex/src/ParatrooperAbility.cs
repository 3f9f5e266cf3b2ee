/*
 * Triggers on a notice about this card itself during the combat phase, when the owner holds an
 * equipment item or triggerWithoutItems is set. The player then picks items from hand, no two
 * weapons and no two armors, and the master client plays them into this card's container.
 */
using UnityEngine;

public class ParatrooperAbility : TriggeredAbility {
    public bool triggerWithoutItems;

    protected override bool OnTriggered(object data, Notification n) {
        if (Game.currentPhase != GamePhase.COMBAT)
            return false;

        Card c = (data as PhotonView).GetComponent<Card>();

        if (c != card)
            return false;

        if (triggerWithoutItems) {
            return base.OnTriggered(data, n);
        } else {
            // Only the presence of equipment is checked here; CanTarget then narrows the picks to
            // weapons and armor.
            foreach (Card item in card.owner.hand) {
                if (item.type == CardType.ITEM) {
                    ItemCard equip = item as ItemCard;
                    if (equip.IsEquipment)
                        return base.OnTriggered(data, n);
                }
            }
        }

        return false;
    }

    public override void Resolve(Card[] targets, int optionalParameter) {
        if(targets != null && PhotonNetwork.isMasterClient)
            foreach (Card c in targets)
                c.Play(card.container);

        base.Resolve(targets, optionalParameter);
    }

    public override bool CanTarget(Card card) {
        if (card.type != CardType.ITEM || !card.container || card.container.type != ContainerType.HAND)
            return false;

        ItemCard item = card as ItemCard;

        if (!item.IsWeapon && !item.IsArmor)
            return false;

        // Every candidate passes when there is no selection list, and an item that is already
        // picked stays selectable.
        if (targets == null)
            return true;
        else if (targets.Contains(card))
            return true;
        else {
            if(targets.Count > 0) {
                foreach (Card target in targets) {
                    ItemCard targetItem = target as ItemCard;

                    // Example: with a weapon already picked, another weapon is refused while an
                    // armor is accepted.
                    if (item.IsWeapon && targetItem.IsWeapon)
                        return false;

                    if (item.IsArmor && targetItem.IsArmor)
                        return false;
                }
            }

            return true;
        }
    }

}
