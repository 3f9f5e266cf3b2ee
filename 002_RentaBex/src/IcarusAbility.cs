/*
 * Extends the paratrooper item drop. After the chosen items are played into this card's container,
 * the damage trigger at index 1 of the card's triggered abilities gets the card's power as its
 * damage. The master client then announces that trigger to all clients. CanTarget limits picks to
 * equipment items in hand.
 */
using UnityEngine;

public class IcarusAbility : ParatrooperAbility {
    private DmgOnTrigger damageAbility;

    public override void Resolve(Card[] targets, int optionalParameter) {
        base.Resolve(targets, optionalParameter);

        damageAbility = card.triggeredAbilities[1] as DmgOnTrigger;
        if (!damageAbility)
            Debug.LogError("Cant find damage ability");

        if (damageAbility) {
            damageAbility.damage = card.power;

            if (PhotonNetwork.isMasterClient) {
                NotificationCenter.NetAnnounce(Notification.ABILITY_TRIGGERED, card, 1, PhotonTargets.All);
            }
        }
    }

    public override bool CanTarget(Card card) {
        if (card.type != CardType.ITEM || !card.container || card.container.type != ContainerType.HAND)
            return false;

        ItemCard item = card as ItemCard;

        if (!item.traits.Contains(ItemTrait.EQUIPMENT))
            return false;

        if (targets == null)
            return true;
        else if (targets.Contains(card))
            return true;
        else {
            // Picks may not share a trait other than EQUIPMENT. For example, if an already chosen
            // item has trait X, a candidate that also has X is refused.
            foreach(ItemCard c in targets) {
                foreach(ItemTrait t in item.traits) {
                    if (t == ItemTrait.EQUIPMENT)
                        continue;
                    if (c.traits.Contains(t))
                        return false;
                }
            }
            return true;
        }            
    }
}
