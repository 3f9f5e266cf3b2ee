using UnityEngine;

/// <summary>
/// For one attack by the equipee, damages the last card of the attacked hive deck as well, and
/// reveals it first when the attack would get past its armor.
/// </summary>
public class SparkTorrentAbility : Ability, IEventListener {
	Card troop;
	public AbilityEffect damageFX;

	void Start() {
		NotificationCenter.AddListener(this, Notification.COMBAT_FIGHT_ENDED);
	}

	void OnDestroy() {
		NotificationCenter.RemoveListener(this, Notification.COMBAT_FIGHT_ENDED);
	}

	#region implemented abstract members of Ability

	public override void Resolve (Card[] targets, int optionalParameter)
	{
		try {
			ItemCard item = card as ItemCard;
			// Any failure here is only logged, and the base resolve still runs.
			troop = item.equipee;

			// listen for the attack procs
			troop.OnAttack += OnAttack;
			troop.OnBeforeAttack += OnBeforeAttack;

			// setup the targets
			targets = new Card[]{troop};

		}
		catch(System.Exception e) {
			Debug.LogException(e);
		}

		base.Resolve (targets, optionalParameter);
	}

	bool OnBeforeAttack (ProcCtx ctx)
	{		
		ctx.source.OnBeforeAttack -= OnBeforeAttack; // one time activation in case of double attack

		if(PhotonNetwork.isMasterClient) {
			try {
				// reveal the last card of the attacked deck
				HiveContainer hiveDeck = ctx.target.container as HiveContainer;
				// The last card is used only when it is not also the attacked card.
				if(hiveDeck.Count >= 2) {
					Card revealee = hiveDeck[hiveDeck.Count - 1];

					// only reveal if the attack would get through the armor
					int realDamage = Mathf.Max(0, ctx.source.damage);
					// Negative power counts as 0 before armor. Power 3 against armor 2 gives 1, so
					// the card is revealed.
					realDamage -= revealee.armorValue;

					if(realDamage > 0) {
						revealee.StartCoroutine(revealee.Reveal(true));
					}
				}
			}
			catch(System.Exception e) {
				Debug.LogException(e);
			}
		}

		return true;
	}

	bool OnAttack (ProcCtx ctx)
	{
		try {
			ctx.source.OnAttack -= OnAttack; // one time activation in case of double attack

			// play the FX
			if(damageFX) damageFX.Play(ctx.target, ctx.source);

			// look at the data and do the damage
			HiveContainer hiveDeck = ctx.target.container as HiveContainer;
			if(hiveDeck.Count >= 2) {
				Card last = hiveDeck[hiveDeck.Count - 1];

				// only master should make changes, others will be notified on networked games
				if(PhotonNetwork.isMasterClient) {
					last.TakeDamage(ctx.source, true);
				}

				if(damageFX) damageFX.Play(last, ctx.source);
			}

			// trash the spark
			if(PhotonNetwork.isMasterClient) {
				// The spark burns after one attack, whether or not any extra damage was dealt.
				this.card.Burn();
			}
		}
		catch(System.Exception e) {
			Debug.LogException(e);
		}

		return true;
	}
	#endregion

	#region IEventListener implementation

	public void Notify (Notification n, object data)
	{
		// Drops the hooks if the fight ended before the equipee attacked.
		if(troop) {
			troop.OnBeforeAttack -= OnBeforeAttack;
			troop.OnAttack -= OnAttack;

			troop = null;
		}
	}
	#endregion




}
