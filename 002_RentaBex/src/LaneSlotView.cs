/*
 * Lays out a lane slot's cards as a vertical, forward-stepping stack, re-arranging them on every
 * container change.
 */
using UnityEngine;

public class LaneSlotView : CardContainerView
    {

    protected override void ContainerChangeHandler(CardContainer container, Card card, ContainerOperation op)
        {

        ArrangeCards();
        }
    public override void CardViewArrived(CardView c)
        {

        }
    protected override Vector3 PointForSlot(int slot, bool inTrash = false)
        {

        // With 3 cards, slot 0 sits at (0, 2, 0) and slot 2 at (0, 0.67, 28).
        return new Vector3(0, (cards.Count - slot)/1.5f, slot * 14f);
        }
    }
