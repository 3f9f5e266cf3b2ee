/*
 * Places lane cards in a row that runs along negative x, 57 units apart at height 2. It rearranges
 * the row after the base handler has processed each container change.
 */
using UnityEngine;

public class HiveLaneView : CardContainerView 
{   
    const float cardSpacing = -57;
    protected override void ContainerChangeHandler(CardContainer container, Card card, ContainerOperation op)
    {
        base.ContainerChangeHandler(container, card, op);
        ArrangeCards();
    }
    public override void CardViewArrived(CardView c)
    {
    }

    protected override Vector3 PointForSlot(int slot, bool inTrash)
    {        
        return new Vector3(slot * cardSpacing, 2, 0);
    }
}
