/*
 * Applies stat bonuses and keyword flags to target cards, and takes them back off in three cases:
 * when the lastsUntil notification arrives, when a buffed card is killed, burned or trashed, or
 * when the ability object is destroyed. Resolve registers the listeners and then calls Buff for
 * each target. Buff records each card in buffedCards and, on the master client only, changes its
 * stats, carrying item changes over to the item's equipee. Notify sends each notification to
 * RemoveBuff or ClearBuff. A bonus of -99 is read through GetBuff as the current Game.wave, and
 * such buffs also listen for ROUND_ENDED so they can grow on rounds 3 and 6.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuffAbility : TriggeredAbility, IEventListener
{

	/// <summary>
	/// Notification that ends the buff on every card at once; with NONE, Resolve adds no listener
	/// for it.
	/// </summary>
	public Notification lastsUntil;

	public int powerBonus;
	public int hpBonus;
	public int armorBonus;

	public bool firstStrike;
	public bool trample;
	public bool instant;
	public bool invulnerable;
	public bool shroud;
	
	public bool autoDestroy;
	
	public bool persistsThroughDeath = false;
	public bool removeOnDeath;

	/// <summary>
	/// Cards whose type is not listed are skipped by Buff and never recorded.
	/// </summary>
	public List<CardType> cardTypesToBuff = new List<CardType> { CardType.NORTEC_TROOP, CardType.HIVE, CardType.ITEM };


	/// <summary>
	/// Holds one entry per Buff call, so a card buffed twice appears twice and RemoveBuff reverses
	/// both entries.
	/// </summary>
	protected List<Card> buffedCards = new List<Card> ();
	
	/// <summary>
	/// Set while the default listeners are registered; Notify only removes them on the last buff
	/// removal when this is true.
	/// </summary>
	private bool inittedListeners;
	
	public override void Resolve(Card[] targets, int optionalParameter, Card[] highlights = null) {
		if ( lastsUntil != Notification.NONE) {
			NotificationCenter.AddListener(this, lastsUntil);
		}

		if ( !persistsThroughDeath || removeOnDeath ) {	//to make sure that the cards are re-buffed correctly, always using card.container changed even if persist and not removeOnDeath
			AddDefaultListeners();	//card killed/burned/trashed
		}

		foreach (Card c in targets) {
			Buff(c);
		}
		
		if (targets.Length > 1) {
			if (firstStrike || trample || instant) {
                //Note: firstStrike is causing buffs to not be applied.
                //This happens because when a CombatBuff is resolved, firstStrike is set to false on the card.
                //However, _combatsThisRound was set to _combatsPerRound, causing the next buffing ability to not be applied
                //(CombatsBuffs are killing cards).
                //Reseting _combatsThisRound to 0 for these cards seems to be fixing the issue.
                Debug.LogWarning("Buff is buffing multiple targets, might have an issue: " + this);
			}
		}
        base.Resolve(targets, optionalParameter, highlights);
	}

	protected void AddDefaultListeners() {
		foreach (Notification n in defaultListeners) {
			// Notifications that are also in triggers are neither added here nor removed in
			// RemoveDefaultListeners.
			if ( !triggers.Contains(n) ) {
				NotificationCenter.AddListener(this, n);
			}
		}
		
		inittedListeners = true;
	}
	
	protected void RemoveDefaultListeners() {
		foreach (Notification n in defaultListeners) {
			if ( !triggers.Contains(n) ) {
				NotificationCenter.RemoveListener(this, n);
			}
		}
		
		inittedListeners = false;
	}

	public virtual void ClearBuff() {
		// RemoveBuff drops every entry for the card at index 0, so the list shrinks on each pass
		// and the loop ends on every client.
		while ( buffedCards.Count > 0 ) {
			RemoveBuff(buffedCards[0]);
		}
	}


	protected static List<Notification> defaultListeners = new List<Notification>() {
			Notification.CARD_KILLED, Notification.CARD_BURNED, Notification.CARD_TRASHED,
	};

	/// <summary>
	/// Turns a bonus into its applied value: -99 becomes the current Game.wave and any other value
	/// is used unchanged, so with wave 2 a -99 bonus gives +2.
	/// </summary>
	static int GetBuff(int buff) {
		if (IsW(buff)) {
			return Game.wave;
		}
		return buff;
	}

	private static bool IsW(int buff) {
		return buff == -99;
	}

	private bool HasWBuff
	{
		get {
			return IsW(powerBonus) || IsW(hpBonus) || IsW(armorBonus);
		}
	}

	protected virtual void Buff(Card c) {

		// A null target is logged and skipped without being recorded.
		if ( c == null ) {
			Debug.LogError("No card to buff - " + this, this);
			return;
		}

		if ( !cardTypesToBuff.Contains(c.type) ) {
			return;
		}

		// The card is recorded before the master-client check, so every client tracks the same
		// cards while only the master changes stats.
		buffedCards.Add(c);
		if(!PhotonNetwork.isMasterClient)
        {
            return;
        }
		
		// An equipee's stats include its item's stats, so the item's old values are taken out here
		// and its buffed values added back below; with item power 2, equipee power 5 and bonus 1,
		// the equipee goes 5, 3, 6.
		ItemCard itemCard = c as ItemCard;
        if ( itemCard != null && itemCard.equipee != null) {
            itemCard.equipee.power -= c.power;
            itemCard.equipee.hp -= c.hp;
            itemCard.equipee.armorValue -= c.armorValue;
        }

        c.power += GetBuff(powerBonus);
		c.hp += GetBuff(hpBonus);
		c.armorValue += GetBuff(armorBonus);

		if (HasWBuff) {
			// Wave-valued buffs listen for ROUND_ENDED so Notify can raise them later.
			NotificationCenter.AddListener(this, Notification.ROUND_ENDED);
        }
        
		if (firstStrike) {
			c.firstStriker = true;
			c.combatsThisRound = 0;
		}
		
		if (trample) {
			c.trampler = true;
		}

		if(instant){
			c.instant = true;
		}
		if ( invulnerable ) {
			c.invulnerable = true;
		}

		if ( shroud ) {
			c.shroud = true;
		}

        if (itemCard != null && itemCard.equipee != null)
        {
            itemCard.equipee.power += c.power;
            itemCard.equipee.hp += c.hp;
            itemCard.equipee.armorValue += c.armorValue;
        }
    }

	//removes the buff, fires when the container that a card that's burned is or when a card is killed
	protected virtual void RemoveBuff(Card c) {
		
		// A card that is not in buffedCards is only logged, and nothing is subtracted.
		if ( !buffedCards.Contains(c) ) {
			Debug.LogError("Buff being removed from card that wasn't buffed: " + this + " target: " + c);
			return;
		}

		while(buffedCards.Contains(c)){		//loop in case its buffed twice
			buffedCards.Remove(c);

			// Non-master clients only drop the entry, because their stats were never changed.
			if(!PhotonNetwork.isMasterClient){
				continue;
			}
			
			// As in Buff, an item's equipee carries the change of the item's stats.
			ItemCard itemCard = c as ItemCard;
			if ( itemCard != null && itemCard.equipee != null) {
				itemCard.equipee.power -= GetBuff(powerBonus);
				itemCard.equipee.hp -= GetBuff(hpBonus);
				itemCard.equipee.armorValue -= GetBuff(armorBonus);
			}

			c.power -= GetBuff(powerBonus);
			c.hp -= GetBuff(hpBonus);
			c.armorValue -= GetBuff(armorBonus);

			// Only the flags this buff grants are reset to false; the card's other flags are left
			// alone.
			if (firstStrike) {
				c.firstStriker = false;
			}

			if (trample) {
				c.trampler = false;
			}

			if(instant){
				c.instant = false;
			}

			if ( invulnerable ) {
				c.invulnerable = false;
			}

			if ( shroud ) {
				c.shroud = false;
			}
		}
	}

	public override void Notify(Notification n, object data) {
		// For kill, burn and trash notifications, data is a PhotonView whose Card component is the
		// affected card.
		if ( defaultListeners.Contains(n) ) {
			Card c = ((PhotonView)data).GetComponent<Card>();
			// When this ability's own card goes and removeOnDeath is set, every buff it gave is
			// removed.
			if ( removeOnDeath && c == card ) {
				ClearBuff();
				RemoveDefaultListeners();
				if (autoDestroy) {
					Destroy(gameObject, 1);
				}
			}
			if ( buffedCards.Contains(c) ) {
				RemoveBuff(c);
				// The listeners stay while other cards remain buffed, or if this instance never
				// added them.
				if ( buffedCards.Count > 0 || !inittedListeners ) {
					return;
				}
				
				RemoveDefaultListeners();
				if ( autoDestroy ) {
					Destroy(gameObject, 1);
				}
			}
		}
		
		if ( n == lastsUntil ) {
			NotificationCenter.RemoveListener(this, lastsUntil);
			RemoveDefaultListeners();
			ClearBuff();
			
			if ( autoDestroy ) {
				Destroy(gameObject, 1);
			}
		}

		if (n == Notification.ROUND_ENDED) {
			if (HasWBuff && buffedCards.Count > 0) {
				int roundNumber = (int)data;
				// Only rounds 3 and 6 add one point to each wave-valued stat, both on the card and
				// on an item's equipee.
				if (roundNumber == 3 || roundNumber == 6) {
                    
					foreach (Card c in buffedCards) {
						Card equipee = null;
						ItemCard iCard = c as ItemCard;
						if ( iCard ) {
							equipee = iCard.equipee;
						}
						if (IsW(powerBonus)) {
							c.power++;
							if ( equipee ) {
								equipee.power++;
							}
						}
						if (IsW(hpBonus)) {
							c.hp++;
							if ( equipee ) {
								equipee.hp++;
							}
						}
						if (IsW(armorBonus)) {
							c.armorValue++;
							if ( equipee ) {
								equipee.armorValue++;
							}
						}
					}
				}
			}
		}
		
		base.Notify(n, data);
	}

	/// <summary>
	/// Destroying the ability takes its buffs off all tracked cards.
	/// </summary>
	override protected void OnDestroy() {
		base.OnDestroy();
		ClearBuff();
	}
}
