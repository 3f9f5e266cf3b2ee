/*
 * Lays out the cards in a hand as a horizontal row centred on the container origin. On each
 * container change, cards that were removed are made visible and interactable again. The spacing
 * is then recomputed and the cards are arranged using PointForSlot and ScaleForCard. Wider screens
 * get the larger size and spacing.
 */
using UnityEngine;
using ExtensionMethods;
public class HandView : CardContainerView 
{
	int previousCardCount;
	public float defaultSpacing = 25;
    public float maxSize = 90;
    public float maxLargeSize = 120;

    public float largeDefaultSpacing = 40;

	float actualSpacing;
	float startPoint;
    protected override void Awake()
    {
        float screenAR = Screen.width / (float)Screen.height;
        
        // lower aspect ratio clamp
        if(screenAR > 1.35f)
        {
            maxSize = maxLargeSize;
            defaultSpacing = largeDefaultSpacing;
        }		
		base.Awake ();
    }

    protected override void ContainerChangeHandler(CardContainer container, Card card, ContainerOperation op)
    {
		if (op == ContainerOperation.REMOVE) 
		{
			card.view.Enabled = true;
			card.view.interactable = true;
		}
		RecalculateParams();

		ArrangeCards ();
    }
    public override void CardViewArrived(CardView c)
    {
    }
	void RecalculateParams()
	{
		// The spacing is only recomputed when the count changes. With 3 cards, 90/3 = 30 is
		// clamped to 25, and the start is 0 - 25*(2-1) = -25, giving -25, 0, 25. With 4 cards, the
		// spacing is 22.5 and the start is 11.25 - 45 = -33.75.
		if (previousCardCount != cards.Count) 
		{
			previousCardCount = cards.Count;

			actualSpacing = maxSize / cards.Count;
			if (actualSpacing > defaultSpacing)
				actualSpacing = defaultSpacing;

			float slack = 0;
			int usedEmpties = 1;
			if ((cards.Count % 2 == 0)) 
			{
				slack = (actualSpacing / 2);
				usedEmpties = 0;
			}


			int lessThanHalf = Mathf.CeilToInt (cards.Count / 2f);
			startPoint = (slack - (actualSpacing * (lessThanHalf - usedEmpties)));
		}
	}

	float getScaleFactor
	{
		get
		{
			// This is 0 at 3 cards or fewer and 1 at 10 or more. With 6 cards it is 3/7 ≈ 0.43,
			// which shrinks the scale from 0.7 towards 0.5 and pushes z from 12 towards 19.
			return Mathf.Clamp01((cards.Count - 3) / 7f);
		}
	}

	protected override Vector3 PointForSlot (int slot, bool inTrash = false)
	{
		
		return new Vector3 (startPoint + actualSpacing * slot, slot * 0.1f, slot * (0.03f) + ((12f + ((getScaleFactor) * 7f))));
	}
		
	public override Vector3 ScaleForCard(Card c)
	{	
		Vector3 targetScale = Vector3.one * 0.7f;
		return Vector3.Lerp (targetScale, (Vector3.one * 0.5f), getScaleFactor);
	}
}
