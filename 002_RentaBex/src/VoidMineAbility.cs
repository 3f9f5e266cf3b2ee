/*
 * A mine that strikes back when the card sharing its slot takes damage. Awake subscribes to every
 * lane slot present at that time, and ContainerChangeHandler keeps one OnTakeDamage hook on the
 * first card in the mine's container. When that card is hit by anything but a void mine,
 * OnTakeDamage drops the hook and gathers the source, the slot's troops and deployable items, and
 * the mine itself. Resolve then damages each of them on the master client.
 */
using System.Collections.Generic;
using UnityEngine;

public class VoidMineAbility : TriggeredAbility
{
    public int damage = 4;
    private List<Card> newTargets;
    private Card listenedCard;

    void Awake()
    {
        var lanes = FindObjectsOfType<DivisionLane>();
        foreach (var lane in lanes)
        {
            foreach (var slot in lane.nortecSlots)
            {
                slot.OnChange += ContainerChangeHandler;
            }
        }
    }

    /// <summary>Stops watching the lanes' slots once the mine is gone.</summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        foreach (var lane in FindObjectsOfType<DivisionLane>())
            foreach (var slot in lane.nortecSlots)
                slot.OnChange -= ContainerChangeHandler;
    }

    protected void ContainerChangeHandler(CardContainer container, Card c, ContainerOperation op)
    {
        if (!c || !container) return;

        if (op == ContainerOperation.INSERTED)
        {
            if (container == card.container)
            {
                // slot change. Listen to new card
                if (listenedCard)
                    listenedCard.OnTakeDamage -= OnTakeDamage;

                // The container's first card is watched. The previous hook is dropped first, so
                // only one card stays hooked.
                listenedCard = container.cards[0];
                listenedCard.OnTakeDamage += OnTakeDamage;
            }
        }
        else if (op == ContainerOperation.REMOVED)
        {
            if (c == listenedCard || c == card)
            {
                if (listenedCard)
                {
                    listenedCard.OnTakeDamage -= OnTakeDamage;
                    // If only the watched card left and cards remain, watching moves to the new
                    // first card. If the mine itself left, watching stops.
                    if (c == listenedCard && c != card && container.Count > 0)
                    {
                        listenedCard = container.cards[0];
                        listenedCard.OnTakeDamage += OnTakeDamage;
                    }
                    else
                    {
                        listenedCard = null;
                    }
                }
                else if (!listenedCard)
                {
                    Debug.LogError($"{this} isnt listening for OnTakeDamage", this);
                }
            }
        }
    }

    public override void Resolve(Card[] targets, int optionalParameter)
    {
        // An exhausted mine deals no damage and skips the base resolve.
        if (Exhausted)
        {
            return;
        }

        if (PhotonNetwork.isMasterClient)
        {
            foreach (var card in targets)
            {
                card.TakeDamage(this.card, this.damage, true);
            }
        }

        // OnTakeDamage fills newTargets before calling this, so here it holds the same cards as
        // targets.
        base.Resolve(newTargets.ToArray(), optionalParameter);
    }

    bool OnTakeDamage(ProcCtx ctx)
    {
        // Damage from a void mine does not trigger this, so mines do not set each other off.
        if (ctx.source && ctx.source.id == CardID.VOID_MINE)
        {
            return false;
        }

        // Unhooking before Resolve keeps the mine's own damage to this card from triggering it
        // again.
        if (listenedCard)
            listenedCard.OnTakeDamage -= OnTakeDamage;

        newTargets = new List<Card>();
        if (ctx.source)
        {
            newTargets.Add(ctx.source);
        }

        var container = card.container;
        // If the mine has already left the lane, its previous container gives the slot to search.
        if (container.type != ContainerType.LANE)
            container = card.previousContainer;

        foreach (var slotCard in container)
        {
            if (slotCard.type == CardType.TROOP)
            {
                newTargets.Add(slotCard);
            }
            else if (slotCard.type == CardType.ITEM)
            {
                var ic = slotCard as ItemCard;
                if (ic.id != CardID.VOID_MINE && ic.isDeployable)
                {
                    newTargets.Add(ic);
                }
            }
        }

        // The mine is added once, so it also takes its own damage.
        if (!newTargets.Contains(card))
        {
            newTargets.Add(card);
        }

        Resolve(newTargets.ToArray(), 0);

        return true;
    }
}
