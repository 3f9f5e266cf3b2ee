/*
 * Returns the chosen psychogenic items to their owners' hands before the buff is applied.
 * CanTarget accepts only item cards with the psychogenic trait that also pass the base rules.
 */
using UnityEngine;

public class PsychogenicsInstantBuff : BuffAbility {
    public override void Resolve(Card[] targets, int optionalParameter) {

        foreach (Card c in targets)
            c.owner.hand.AddCard(c);

        base.Resolve(targets, optionalParameter);
    }

    public override bool CanTarget(Card card) {
        if(card.type != CardType.ITEM)
            return false;

        NortecCard t = card as NortecCard;

        if (!t.traits.Contains(ItemTrait.PSYCHOGENIC))
            return false;

        return base.CanTarget(card);
    }
}
