/*
 * When triggered from a hive slot, lets the player choose one item per equipped Nortec troop in
 * that lane to trash. ProcHandler and StartAbility rebuild the list of equipped troops and set
 * numTargets to its size. CanTarget allows at most one item per troop. In Resolve, the chosen
 * items are trashed on the master client, their troops are removed from the list, and the troops
 * still in the list become this.targets before the base damage resolves with no explicit targets.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Lets the player select one item per equipped troop in the lane to destroy.
/// </summary>
public class AcidLasherAbility : TriggeredDamageAbility
{
    /// <summary>
    /// The hive slot's lane, found by ListTroopsWithItems; ProcHandler reads its Division to set
    /// the card's owner.
    /// </summary>
    private DivisionLane lane;

    private List<Card> troopsWithItems;

	public override void Resolve(Card[] targets, int optionalParameter)
	{
		// A fresh ability object may reach Resolve without having been triggered, so the list is
		// built on demand.
		if (troopsWithItems == null)
        {
            ListTroopsWithItems();
        }

        if(targets != null)
        {
            foreach(ItemCard item in targets)
            {
                // Removes the troop whose item was chosen, e.g. troops [A, B] with A's item picked
                // leaves only B as a damage target.
                troopsWithItems.Remove(item.equipee);

                if (PhotonNetwork.isMasterClient)
                {
                    item.Trash();
                }
            }
        }

        this.targets = new List<Card>();
        this.targets.AddRange(troopsWithItems);
		
		base.Resolve(null, optionalParameter);
	}

	public override void StartAbility()
	{
        ListTroopsWithItems();
        numTargets = troopsWithItems.Count;

    }
	
    protected override bool ProcHandler (ProcCtx ctx)
	{
        ListTroopsWithItems();
		
        if(troopsWithItems.Count > 0)
		{
			numTargets = troopsWithItems.Count;
            // Ownership passes to the lane's division before the trigger is announced to all
            // clients.
            card.Owner = lane.Division;
			NotificationCenter.NetAnnounce(Notification.ABILITY_TRIGGERED, card, Index, PhotonTargets.All);
			return true;			
		}
		return false;
	}
    //called when ability occurs or starts resolving
    private void ListTroopsWithItems()
    {
        troopsWithItems = new List<Card>();

        // Falls back to the previous container so the lane can still be found after the card has
        // left its hive slot.
        HiveContainer hiveSlot = card.container as HiveContainer;
        if (!hiveSlot)
        {
            hiveSlot = card.previousContainer as HiveContainer;
        }

        lane = hiveSlot.lane;
        Card troop = lane.NextTroop();

        while (troop)
        {
            if (troop.equipment.Count > 0)
            {
                troopsWithItems.Add(troop);
            }
            troop = lane.NextTroop(troop);
        }
    }

    //called front Card
    public override bool CanTarget (Card card)
	{
		if (!base.CanTarget(card))
		{
			return false;
		}

		// Already-selected items stay valid, which lets the player click them again.
		if (targets.Contains(card))
		{
			return true;
		}

        var item = card as ItemCard;
        if(troopsWithItems.Contains(item.equipee))
        {
            // Rejects a second item on a troop that already has one selected, e.g. two items on
            // troop A allow only one pick.
            foreach (ItemCard i in targets)
            {
                if (i.equipee == item.equipee)
                {
                    return false;
                }
            }
            return true;
        }

		return false;
	}
	
	protected override void FindTarget()
	{
	}	
}
