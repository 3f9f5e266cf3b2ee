using System.Collections.Generic;

public class TriggeredAbility : Ability, IEventListener {
	public List<Notification> triggers;
	public List<ProcType> procs;
	public bool triggerOnAbilityPlayed = false;
	public Weather[] weatherConditions;

	protected ProcCtx procCtx;

	protected object notificationData;
	protected Notification lastNotification;
	
	protected bool procHandlerInitialized = false;

	public virtual bool CheckWeather() {

		if(weatherConditions.Length == 0) return true;

		foreach(Weather weather in this.weatherConditions) {
			if( Game.currentWeather.IsWeather(weather) ) return true;
		}

		return false;
	}

	public void InitAbility() {
		if(procHandlerInitialized) return;

		if(this.triggerOnAbilityPlayed) {
			triggers.Add(Notification.ABILITY_PLAYED);
		}


		foreach(Notification n in triggers) {
			NotificationCenter.AddListener(this, n);
		}

		foreach(ProcType proc in procs) {
			switch(proc) {
				case ProcType.ON_TOOK_DAMAGE: card.OnTakeDamage += ProcHandler; break;
				case ProcType.ON_ATTACK: card.OnAttack += ProcHandler; break;
				case ProcType.ON_DEATH: card.OnDeath += ProcHandler; break;
				case ProcType.ON_REVEAL: card.OnReveal += ProcHandler; break;
                case ProcType.ON_BEFORE_REVEAL: card.OnBeforeReveal += ProcHandler; break;
				case ProcType.ON_KILL: card.OnKill += ProcHandler; break;
				case ProcType.ON_BASE_DAMAGE: card.OnOverrun += ProcHandler; break;
				case ProcType.ON_ATTACK_DAMAGE: card.OnAttackDamage += ProcHandler; break;
				case ProcType.ON_BEFORE_ATTACK: card.OnBeforeAttack += ProcHandler; break;
				case ProcType.ON_AFTER_DEATH: card.OnAfterDeath += ProcHandler; break;
				case ProcType.ON_BEFORE_TAKE_DAMAGE: card.OnBeforeTakeDamage += ProcHandler; break;
				case ProcType.ON_WILL_KILL: card.OnWillKill += ProcHandler; break;
			}
		}

		procHandlerInitialized = true;
	}

	public void FinalizeAbility() {
		if(!procHandlerInitialized) return;
		
		foreach(Notification n in triggers) {
			NotificationCenter.RemoveListener(this, n);
		}
		
		foreach(ProcType proc in procs) {
			switch(proc) {
				case ProcType.ON_TOOK_DAMAGE: card.OnTakeDamage -= ProcHandler; break;
				case ProcType.ON_ATTACK: card.OnAttack -= ProcHandler; break;
				case ProcType.ON_DEATH: card.OnDeath -= ProcHandler; break;
				case ProcType.ON_REVEAL: card.OnReveal -= ProcHandler; break;
				case ProcType.ON_BEFORE_REVEAL: card.OnBeforeReveal -= ProcHandler; break;
				case ProcType.ON_KILL: card.OnKill -= ProcHandler; break;
				case ProcType.ON_BASE_DAMAGE: card.OnOverrun -= ProcHandler; break;
				case ProcType.ON_ATTACK_DAMAGE: card.OnAttackDamage -= ProcHandler; break;
				case ProcType.ON_BEFORE_ATTACK: card.OnBeforeAttack -= ProcHandler; break;
				case ProcType.ON_AFTER_DEATH: card.OnAfterDeath -= ProcHandler; break;
				case ProcType.ON_BEFORE_TAKE_DAMAGE: card.OnBeforeTakeDamage -= ProcHandler; break;
				case ProcType.ON_WILL_KILL: card.OnWillKill -= ProcHandler; break;
			}
		}

		procHandlerInitialized = false;
	}



	#region implemented abstract members of Ability

	protected virtual void Start() {
		InitAbility();
	}

	protected virtual bool ProcHandler(ProcCtx ctx) {
		this.procCtx = ctx;

		if(!CheckWeather()) return false;
		if(!PhotonNetwork.isMasterClient) return false;
		if(Game.wave < this.playableWave) return false;
		
		if(this.usesPerRound != 0 && this.usesThisRound >= this.usesPerRound) return false;
		if(this.usesPerGame > 0 && usesThisGame >= usesPerGame) return false;

		#if UNITY_EDITOR
		if(Game.isSP) Debug.LogWarning(this + " " + card + " has triggered on " + this.procs[0]);
		#endif

		if(card.type == CardType.HIVE) {
			if(!(card is Enemy)) return false;

			LogAbilityBeforeResolve(null);
			Resolve(new Card[]{ctx.source, ctx.target} ,0);

			return true;
		}
		else {
			NotificationCenter.NetAnnounce(Notification.ABILITY_TRIGGERED, card, this.Index);

			return true;
		}
	}

	protected virtual bool OnTriggered(object data, Notification n) {
		this.notificationData= data;
		this.lastNotification = n;

		if(!PhotonNetwork.isMasterClient) return false;
		if(Game.wave < this.playableWave) return false;

		if(this.usesPerRound != 0 && this.usesThisRound >= this.usesPerRound) return false;
		if(this.usesPerGame > 0 && usesThisGame >= usesPerGame) return false;

		#if UNITY_EDITOR
		if(Game.isSP) Debug.LogWarning(this + " " + card + " has triggered on " + n);
		#endif
		if(card.type == CardType.HIVE) {
			if(!(card is Enemy)) return false;
			
			LogAbilityBeforeResolve(null);
			Resolve(new Card[]{card} ,0);
			
			return true;
		}
		else {
			NotificationCenter.NetAnnounce(Notification.ABILITY_TRIGGERED, card, this.Index);
			return true;
		}
	}

	#endregion

	#region IEventListener implementation

	public virtual void Notify (Notification n, object data)
	{
		if(!CheckWeather()) return;

		// a bit hacky but hey
		if(triggerOnAbilityPlayed && n == Notification.ABILITY_PLAYED) {
			try {
				Card sampleCard = ((data as object[])[0] as PhotonView).GetComponent<Card>();

				if(this.card == sampleCard) {
					OnTriggered(data, n);
				}
			}
			catch(System.Exception e) {
				UnityEngine.Debug.LogException(e);
			}

			return;
		}
		else
		if(triggers.Contains(n)) {
			OnTriggered(data, n);
		}


	}

	public override bool CanBePlayed {
		get {
			if(triggers.Count > 0 || procs.Count > 0) return true;
			else return base.CanBePlayed;
		}
	}

	#endregion

	protected virtual void OnDestroy() {
		NotificationCenter.RemoveListener(this);
	}
}
