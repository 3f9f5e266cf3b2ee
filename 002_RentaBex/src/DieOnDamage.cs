/*
 * Kills its own card on the master client, by setting damage to hp, whenever it takes more than
 * zero damage.
 */
using UnityEngine;

public class DieOnDamage : TriggeredAbility
{
	public override void Resolve(Card[] targets, int optionalParameter) {
		if (PhotonNetwork.isMasterClient) {
			card.damage = card.hp;
		}
		base.Resolve(targets, optionalParameter);
	}

	override protected bool ProcHandler(ProcCtx ctx) {
		if (ctx.type == ProcType.ON_TOOK_DAMAGE && ctx.damage > 0) {
			return base.ProcHandler(ctx);
		}
		return false;
	}
}
