/*
 * Makes the equipee's next attack kill its target, by setting the target's damage to its hp on the
 * master client. The hook removes itself after one attack, and any COMBAT_FIGHT_ENDED notification
 * also removes it. The ability can be played only while the equipee is in combat.
 */
using UnityEngine;

public class DeathripperAbility : Ability, IEventListener {
	Card troop;

	void Start() {
		NotificationCenter.AddListener(this, Notification.COMBAT_FIGHT_ENDED);
	}
	
	void OnDestroy() {
		NotificationCenter.RemoveListener(this, Notification.COMBAT_FIGHT_ENDED);
	}

	public override void Resolve(Card[] targets, int optionalParameter) {
		try {
			ItemCard itemMe = (ItemCard)card;
			troop = itemMe.equipee;
			troop.OnAttack += OnAttack;
			targets = new Card[] { troop };
			
		} catch (System.Exception e) {
			Debug.LogException(e);
		}
		base.Resolve(targets, optionalParameter);
	}
	
	bool OnAttack(ProcCtx ctx) {
		ctx.source.OnAttack -= OnAttack;
		if ( PhotonNetwork.isMasterClient ) {
			ctx.target.damage = ctx.target.hp;
		}
		return true;
	}
	
	public override bool CanBePlayed {
		get {
			if (base.CanBePlayed) {
				ItemCard itemMe = (ItemCard)card;
				if ( itemMe.equipee ) {
					return Game.CardsInCombat.Contains(itemMe.equipee);
				}
			}
			return false;
		}
	}
	
	public void Notify(Notification n, object data)
	{
		if ( troop ) {
			troop.OnAttack -= OnAttack;
			troop = null;
		}
	}
}
