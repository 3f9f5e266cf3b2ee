/*
 * Lets an item already equipped on a card pull another item straight onto that card. CanBePlayed
 * refuses when the carrier already wears an item with any of the listed traits. CanTarget accepts
 * only items that have a listed trait, that the carrier can equip, and that belong to this card's
 * owner unless mustBeOwner is off. Resolve has the master client add the first target to this
 * item's container.
 */
using UnityEngine;
using System.Collections.Generic;

public class InstantEquipItemAbility : Ability {
    private ItemCard me;
    public List<ItemTrait> traits = new List<ItemTrait>();
    public bool mustBeOwner = true;

    private void Start() {
        me = card as ItemCard;
        if (!me)
            Debug.LogError("This ability should be used only on ItemCards");
    }

    public override bool CanBePlayed {
        get {
            if (!me)
                return false;

            if (!me.equipee)
                return false;

            foreach (ItemCard item in me.equipee.equipment) {
                foreach (ItemTrait t in traits)
                    if (item.traits.Contains(t))
                        return false;
            }

            return base.CanBePlayed;
        }
    }

    public override bool CanTarget(Card card) {
        if (!base.CanTarget(card))
            return false;

        if (mustBeOwner && card.Owner != this.card.Owner)
            return false;

        ItemCard item = card as ItemCard;

        if (!item)
            return false;

        bool equip = false;
        foreach (ItemTrait t in traits) {
            if (item.traits.Contains(t)) {
                equip = true;
                break;
            }
        }

        // With an empty traits list, equip stays false and every candidate is refused.
        return equip && me.equipee.CanEquip(item);
    }

    public override void Resolve(Card[] targets, int optionalParameter) {
        if(PhotonNetwork.isMasterClient)
            card.container.AddCard(targets[0]);
        base.Resolve(targets, optionalParameter);
    }
}
