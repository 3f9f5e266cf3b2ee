/*
 * Damages a target found by FindTarget and remembers it. If this card later kills that target
 * outside combat during fog, the second triggered ability, cast to BuffAbility, buffs this card.
 * The kill hook removes itself on the first kill whether or not it fires.
 */
using UnityEngine;

public class TwilightStalkerAbility : TriggeredDamageAbility {
    private Card damagedCard;

    protected override void Start() {
        base.Start();
        card.OnKill += OnKill;
    }

    private bool OnKill(ProcCtx ctx) {
        if (ctx.target == damagedCard && Game.currentWeather.IsFog() && !ctx.isCombatDmg) {
            BuffAbility buff = card.triggeredAbilities[1] as BuffAbility;
            buff.Resolve(new Card[] { card }, 0);
            Log("[C_FULL] gained Power and HP", null, 0);
        }
        card.OnKill -= OnKill;
        return true;
    }

    public override void Resolve(Card[] targets, int optionalParameter) {
        FindTarget();
        damagedCard = this.targets.Count > 0 ? this.targets[0] : null;
        // The targets were already stored in this.targets by FindTarget, so null is passed here.
        base.Resolve(null, optionalParameter);
    }
}
