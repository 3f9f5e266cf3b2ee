/*
 * On a proc from a lane slot, stores that lane and a damage of half the equipee's hp rounded up,
 * so hp 7 gives 4. Only cards in that lane can be targeted, with the owner's lane used if none is
 * stored. The master client applies the damage to the first target.
 */
using UnityEngine;

public class VindicatorAbility : TriggeredAbility
{
    private DivisionLane lane;
    private int dmg;

    protected override bool ProcHandler(ProcCtx ctx)
    {
        var slot = card.container as LaneSlot;
        if (!slot)
            return false;

        lane = slot.lane;
        dmg = Mathf.CeilToInt(((ItemCard)card).equipee.hp / 2f);
        return base.ProcHandler(ctx);
    }

    public override void Resolve(Card[] targets, int optionalParameter)
    {
        if (PhotonNetwork.isMasterClient)
        {
            targets[0].TakeDamage(card, dmg, true);
        }

        base.Resolve(targets, optionalParameter);
    }

    public override bool CanTarget(Card card)
    {
        if (!base.CanTarget(card))
            return false;

        if (!lane)
        {
            lane = this.card.Owner.lane;
        }

        var targetLane = ((HiveContainer)card.container).lane;
        return lane == targetLane;
    }
}
