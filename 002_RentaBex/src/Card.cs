/*
 * Implements a networked card that holds its stats, equipment and abilities, and runs its combat,
 * damage, death, reveal, trash and ownership logic. Most changes are made on the master client and
 * reach other peers through Photon RPCs or through the stat fields sent by OnPhotonSerializeView,
 * while non-master peers mostly forward requests to the master. Combat goes ResolveCombat, then
 * Attack, then TakeDamage, and along the way proc events let abilities and equipped items change
 * the damage or react to it. Awake must run first: it registers the card in the static list,
 * builds the view and replaces ability prefabs with instances, and the index-based ability RPCs
 * depend on those instances.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using ExtensionMethods;
using XenoshyftDTO;

[RequireComponent(typeof(PhotonView))]
public class Card : Photon.MonoBehaviour, System.IComparable<Card> {

	/// <summary>
	/// Handlers get a ProcCtx and may change fields such as damage. Every call site in this class
	/// ignores the bool result.
	/// </summary>
	public delegate bool ProcHandler(ProcCtx ctx);
	public event ProcHandler OnAttack;         // triggered after damage has been dealt to another
	public event ProcHandler OnBeforeAttack;   // triggered before card deals damage to another
	public event ProcHandler OnDeath;          // triggered before death check
	public event ProcHandler OnAfterDeath;     // triggered after death check succeeds, but before kill is broadcasted
	public event ProcHandler OnBeforeTakeDamage;   // modifies damage taken before it is applied
	public event ProcHandler OnTakeDamage;     // triggered after damage is dealt to the card
	public event ProcHandler OnReveal;		   // triggered after reveal is sent
	public event ProcHandler OnBeforeReveal;   // triggered before reveal is sent
	public event ProcHandler OnKill;           // triggered when card kills an enemy
	public event ProcHandler OnOverrun;		   // triggered when card damages base
	public event ProcHandler OnAttackDamage;   // triggered when dealing damage (affects; armor, tough items, shield tower)
	public event ProcHandler OnWillKill;	   // triggered right before card dies, cannot be cancelled (needed for Swarmjaw)

	/// <summary>
	/// When set, Awake stops right after building the view, so abilities are not instantiated,
	/// damage is not reset and no alternate card is spawned.
	/// </summary>
	public static bool onlyInitView = false;
	/// <summary>
	/// Every card adds itself here in Awake and removes itself in OnDestroy. ZeroDmgPrevention
	/// walks this list.
	/// </summary>
	public static List<Card> cards = new List<Card>();

	/// <summary>
	/// Two items collide only through traits in this list: CanEquip refuses a new item that shares
	/// one of these traits with an item already equipped.
	/// </summary>
	public static List<ItemTrait> collidingTraits = new List<ItemTrait>
	{
		ItemTrait.ARMOR, ItemTrait.WEAPON, ItemTrait.GRAFT, ItemTrait.PSYCHOGENIC, ItemTrait.MEDICAL, ItemTrait.TECHNOLOGY
	};

	// Card ID, may not be unique if there are upgraded versions
	public CardID id;
	public ExpansionID expansion;

	[TextArea(1, 2)]
	public string title;

	public CardType type;
	[TextArea(3, 10)]
	public string text;

	[TextArea(1, 3)]
	public string flavorText;

	public bool instant;

	// card cost or resource value, determines cost to play from hand or worth when trashed
	// FOR DIVISIONS this is called "requirement"
	public int cost;
	// 'Power' is damage this card deals
	public int power;
	// Base HP of this card (hp - damage = current_hp) 
	public int hp;
	// bypasses damage prevention
	public bool ignoresDmgPrevention;
	// damage accumulated for this card
	public int damage;
	// damage prevention accumulated for this card
	public int dmgPrevention;
	// armor blocks a flat amount of incoming damage (currently only used by shield tower)
	public int armorValue;

	// true if the card strikes first (on FIRST combat)
	public bool firstStriker;
	// true if the card strikes last (on FIRST combat)
	public bool slowStriker;
	// true if the card has stompy feet (all other useful special abilities removed)
	public bool trampler;
	// trample damage is dealt to base if no other troops
	public bool trampleBase;
	// how many combats done this round
	public int combatsThisRound;
	// used for Whiplash (C2R23)
	public bool fightsBackwards;
	// used for Raxax (C3R28)
	public bool fightsLowestHP;
	// used for Firebug, avoids combat
	public bool revealCanceled;
	// used for Firebug, restricts movement
	public bool isBurned;
	// damage cannot kill this card while set
	public bool invulnerable;
	// used for Mosquito Pod
	public bool shroud;
	// The fighting particle prefab to enable while dealing damage
	public AttackEffect attackPrefab;
	// The active ability of this card (one per card)
	public Ability activeAbilityPrefab;
    /// <summary>
    /// Instance made from activeAbilityPrefab in InitAbilities. It stays null when there is no
    /// prefab. Ability RPCs address it with index -1.
    /// </summary>
    public Ability activeAbility;

    // The triggered abilities of this card (multiple per card)
    public List<Ability> triggeredAbilities;

	public CardView view;
	public CardContainer container;
	public CardContainer previousContainer;
	public Division owner;

	/// <summary>
	/// When non-empty, the master spawns a second object from this card's resource path plus this
	/// suffix and links the two as alternates.
	/// </summary>
	public string alternateCardSufix;
	public Card alternateCard;

	public List<ItemCard> equipment;

	// Variable for Chivo (C1R14), most others might need it
	public CombatCtx lastCombat;
	/// <summary>
	/// Set by TakeDamage while the card is still alive and read by Die to fire the killer's
	/// OnWillKill and OnKill, then cleared.
	/// </summary>
	protected Card lastAttacker; // for Brood cards (waves 2 & 3)

	// for hives in waves 2/3, second wave of enemies
	public int wave = 1;

	/// <summary>
	/// Keeps Die from running its death procs twice for the same death. Die resets it when the card
	/// survives, and Ressurect resets it too.
	/// </summary>
	protected bool died;
	// card is revealed to the enemy player
	public bool revealed;

	/// <summary>
	/// Snapshot of the per-game values of a card (id, damage and ability use state), used to
	/// compare or restore card state.
	/// </summary>
	[Serializable]
	public class State : IEquatable<State>
	{
		public CardID id;
		public int damage;
		public Ability.State[] triggeredAbilities;
		public Ability.State activeAbility;
		
		/// <summary>
		/// Both c.triggeredAbilities and each of its entries must be non-null. activeAbility stays
		/// null when the card has no active ability.
		/// </summary>
		public State(Card c)
		{
			id = c.id;
			damage = c.damage;
			triggeredAbilities = new Ability.State[c.triggeredAbilities.Count];
			for(int i = 0; i < c.triggeredAbilities.Count; i++)
				triggeredAbilities[i] = c.triggeredAbilities[i].GetState();
			if(c.activeAbility != null)
				activeAbility = c.activeAbility.GetState();
		}

		public bool Equals(State other)
		{
			if (other == null)
				return false;

			bool result = true;
			result &= (id == other.id);
			if (!result) 
				return false;

			result &= (damage == other.damage);
			if (!result)
				return false;

			// A missing active ability on this side still matches when the other side's active
			// ability has never been used, in the round or in the game.
			if (activeAbility != null) {
				result &= activeAbility.Equals(other.activeAbility);
			} else {
				if (other.activeAbility != null) {
					result &= (other.activeAbility.usesThisGame == 0);
					result &= (other.activeAbility.usesThisRound == 0);
				}
			}
			if (!result) {
				Debug.LogError("activeAbility, " + activeAbility + ", " + other.activeAbility);
				return false;
			}
			
			// Compares the entries pair by pair, in order. A different count or order fails.
			if (!triggeredAbilities.SequenceEqual(other.triggeredAbilities)) {
				Debug.LogError("triggeredAbilities");
				return false;
			}

			return true;
		}
	}

	/// <summary>
	/// Only damage and ability states are restored; id is not. Only as many triggered abilities as
	/// both sides hold are loaded, so with 3 local and 2 saved, the first 2 are loaded. The active
	/// ability loads only when both sides have one.
	/// </summary>
	public void LoadState(Card.State s)
	{
		this.damage = s.damage;
		for (int i = 0; i < Mathf.Min(triggeredAbilities.Count, s.triggeredAbilities.Length); i++) {
			triggeredAbilities[i].LoadState(s.triggeredAbilities[i]);
		}
		if (this.activeAbility != null && s.activeAbility != null)
			this.activeAbility.LoadState(s.activeAbility);
	}

	#region CardID/text/type sorting

	/// 
	/// Compare this card with another, sorting by type and then alphabetically by title
	/// 
	/// A negative number if we place before our comparison or a positive number otherwise.
	/// <param name="other">The other card to compare to.</param>
	public int CompareTo(Card other)
	{
		// A null other sorts before this card.
		if(other == null)
			return 1;
		// Cards of the same type are sorted by title, ignoring diacritics and symbols, using the
		// current culture.
		if(type == other.type)
			return String.Compare(title, other.title, System.Globalization.CultureInfo.CurrentCulture, System.Globalization.CompareOptions.IgnoreNonSpace | System.Globalization.CompareOptions.IgnoreSymbols);
		else
		{
			// Types sort as HIVE, ITEM, NORTEC_TROOP, RESOURCE, then any other types by enum
			// order. For example, an ITEM compared with a DIVISION returns -1.
			if(type == CardType.HIVE) return -1;
			if(other.type == CardType.HIVE) return 1;

			if(type == CardType.ITEM) return -1;
			if(other.type == CardType.ITEM) return 1;

			if(type == CardType.NORTEC_TROOP) return -1;
			if(other.type == CardType.NORTEC_TROOP) return 1;

			if(type == CardType.RESOURCE) return -1;
			if(other.type == CardType.RESOURCE) return 1;

			return type.CompareTo(other.type);
		}
	}
	#endregion

	#region Awake / Start / Instantiate

	protected virtual void Awake() {
		// Registration comes before the onlyInitView return, so even view-only cards are in the
		// static list.
		cards.Add(this);

		if(!view) InitView();
		if(onlyInitView) return;

		InitAbilities();

		damage = 0;

		if(attackPrefab)
			attackPrefab.Initialize();


		// Only the master spawns the alternate, as a scene object. The first RPC points this card
		// at the alternate and hides the alternate's view. The second RPC points the alternate
		// back at this card without hiding anything, so each card refers to the other.
		if(PhotonNetwork.isMasterClient && !string.IsNullOrEmpty(alternateCardSufix)) 
		{
			GameObject lookAlikeObj = PhotonNetwork.InstantiateSceneObject(Card.PathForID (this.id) + this.alternateCardSufix, Vector3.zero, Quaternion.identity, 0, null);
			PhotonView lookAlikePView = lookAlikeObj.GetComponent<PhotonView>();
			this.photonView.RPC("RPC_SetAlternateCard", PhotonTargets.All, lookAlikePView.viewID, true);
			lookAlikePView.RPC("RPC_SetAlternateCard", PhotonTargets.All, this.photonView.viewID, false);
		}

	}

	/// <summary>
	/// Swaps this card for its linked alternate. The alternate's view is shown at this view's
	/// position, rotation and scale, and this view is hidden and unparented. On the master, the
	/// alternate then takes this card's place in the same container: in its trash if this card was
	/// trashed, otherwise as a regular card.
	/// </summary>
	public void AlternateCard()
	{
		if (alternateCard == null)
			return;

		// swap cards
		alternateCard.view.gameObject.SetActive(true);
		this.view.gameObject.SetActive(false);

		Transform viewPos = this.view.transform;
		Transform altPos = alternateCard.view.transform;
		altPos.position = viewPos.position;
		altPos.rotation = viewPos.rotation;
		altPos.localScale = viewPos.localScale;
		viewPos.parent = null;

		alternateCard.previousContainer = this.previousContainer;

		// remove this card and replace it with the alternate card variant
		if (PhotonNetwork.isMasterClient) {
			CardContainer cc = this.container;
			// Read before RemoveCard, because afterwards the card is no longer in the container's
			// trash.
			bool wasInTrash = this.IsInTrash;
			cc.RemoveCard(this);
			if (!wasInTrash) {
				cc.AddCard(alternateCard);
			} else {
				cc.Trash(alternateCard);
			}
		}
	}

	/// <summary>
	/// Makes a view from the shared prefab if none is assigned, then parents this card under the
	/// view at local zero. The view's transform therefore carries the card, and destroying the view
	/// (as OnDestroy does) destroys the card's view hierarchy.
	/// </summary>
	public virtual void InitView() {
		if(!view) {
			CardView viewObject = Instantiate (CardView.CardViewPrefab) as CardView;
			view = viewObject;
		}

		view.name = this.name + "_CardView";
		view.transform.position = this.transform.position;
		this.transform.parent = view.transform;
		this.transform.localPosition = Vector3.zero;
		view.Card = this;
	}

	/// <summary>
	/// Replaces each prefab in triggeredAbilities with its own instance, in place, so the indices
	/// stay the same across peers for RPC_PlayAbility. Each entry must be a TriggeredAbility, or
	/// the cast throws.
	/// </summary>
	protected virtual void InitAbilities() {
        if (activeAbilityPrefab)
        {
            activeAbility = Instantiate(activeAbilityPrefab) as Ability;
            activeAbility.card = this;
            activeAbility.transform.parent = this.transform;
            activeAbility.transform.localPosition = Vector3.zero;
        }
		for(int i = 0; i < triggeredAbilities.Count; i++)
        {
			Ability ability = Instantiate(triggeredAbilities[i]) as Ability;
            triggeredAbilities[i] = ability;
            ability.card = this;
            ability.transform.parent = this.transform;
			ability.transform.localPosition = Vector3.zero;
			((TriggeredAbility)ability).InitAbility();
        }
	}
	
	protected virtual void RegisterListeners() {

    }

	/// <summary>
	/// Makes this component the only thing the PhotonView observes, reliably and delta-compressed,
	/// so OnPhotonSerializeView below carries the stat fields.
	/// </summary>
	protected virtual void OnPhotonInstantiate() {
		photonView.ObservedComponents.Clear();
		photonView.ObservedComponents.Add(this);
		photonView.synchronization = ViewSynchronization.ReliableDeltaCompressed;
	}

	/// <summary>
	/// PUN calls this both to write, on the owner, and to read, on the others. Each ref Serialize
	/// either writes the field or overwrites it, so both ends must use the same field order. A card
	/// with no view or a disabled view sends nothing.
	/// </summary>
	protected virtual void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
		if(!view || !view.Enabled) {
			return;
		}

		stream.Serialize(ref this.power);
		stream.Serialize(ref this.hp);
		stream.Serialize(ref this.damage);
		stream.Serialize(ref this.dmgPrevention);
		stream.Serialize(ref this.armorValue);
		stream.Serialize(ref this.firstStriker);
		stream.Serialize(ref this.combatsThisRound);
		stream.Serialize(ref this.revealed);
		stream.Serialize(ref this.revealCanceled);
		stream.Serialize(ref this.cost);
		stream.Serialize(ref this.instant);
		stream.Serialize(ref this.trampler);
		stream.Serialize(ref this.shroud);
		
		// The enum goes through an int because the stream serializes primitive types.
		var ti = (int)type;
		stream.Serialize(ref ti);
		type = (CardType)ti;
	}
	#endregion

	// when we play a card from non-world space (i.e. the hand) we have to request the master
	// to do it on our behalf, or else it won't get propogated!
	public void PlayCardRequest(CardContainer cc) {
		// Hands the play to the master, which checks CanTakeCard and either plays the card or
		// announces CARD_PLAY_CANCELED.
		photonView.RPC("RPC_RequestPlayCard", PhotonTargets.MasterClient, cc.photonView.viewID);
	}

	[PunRPC]
	protected void RPC_RequestPlayCard(int photonViewId) {
		CardContainer cc = PhotonView.Find(photonViewId).GetComponent<CardContainer>();
		if(cc.CanTakeCard(this))
		{
			Play (cc);
		}
		else
		{
			NotificationCenter.NetAnnounce(Notification.CARD_PLAY_CANCELED, this);
		}
	}

	/// <summary>
	/// Playable only when the local player is not ready, the card is in a container other than the
	/// deck, and the phase is not NULL or DRAW. Outside debug mode, Game.wave must also have
	/// reached the card's wave. In COMBAT only hand cards qualify; in WRAP_UP, hand or lane cards.
	/// </summary>
	public virtual bool CanPlay{
		get{
			if( Xenoshyft.Player.Ready ) return false;

			if (!GameController.instance.DEBUG_MODE) {
				if (!container || container.type == ContainerType.DECK || 
					Game.currentPhase == GamePhase.NULL || Game.currentPhase == GamePhase.DRAW || 
					Game.wave < wave) {
					return false;
				}
			} else {
				if (!container || container.type == ContainerType.DECK || 
					Game.currentPhase == GamePhase.NULL || Game.currentPhase == GamePhase.DRAW) {
					return false;
				}
			}

			if(Game.currentPhase == GamePhase.COMBAT && 
				container.type != ContainerType.HAND) return false;

			if(Game.currentPhase == GamePhase.WRAP_UP && 
				(container.type != ContainerType.HAND && container.type != ContainerType.LANE)) return false;


			return true;
		}
	}

	/// <summary>
	/// With a null target, Trash sends the card to its owner's deck trash, so this version of play
	/// only discards the card and announces it.
	/// </summary>
	public virtual bool Play() {
		this.Trash(null, false);
		NotificationCenter.NetAnnounce(Notification.CARD_PLAYED, this);
		return true;
	}

	public bool Play(CardContainer cc) {
		cc.AddCard(this);
		NotificationCenter.NetAnnounce(Notification.CARD_PLAYED, this);
		return true;
	}
	
	/// <summary>
	/// Sends ability targets as view IDs. IndexOf returns -1 for an ability that is not in
	/// triggeredAbilities, and RPC_PlayAbility then resolves the active ability.
	/// </summary>
	public virtual void PlayAbility(Ability a, int optionalParameter) {
		List<int> pvids = new List<int>();
		if(a.targets != null) 
			foreach(Card t in a.targets)
				pvids.Add(t.photonView.viewID);

		int index = this.triggeredAbilities.IndexOf(a);

		NotificationCenter.NetAnnounce(Notification.ABILITY_PLAYED, this, index, PhotonTargets.All);
		photonView.RPC("RPC_PlayAbility", PhotonTargets.All, pvids.ToArray(), index, optionalParameter);
	}

	/// <summary>
	/// Only the master sends the effect RPC. Null or destroyed targets and highlights are skipped,
	/// so the ID arrays can be shorter than the inputs.
	/// </summary>
	public virtual void PlayAbilityEffect(Ability a, Card[] highlights) {
		List<int> pvids = new List<int>();
		List<int> hvids = new List<int>();

		if(PhotonNetwork.isMasterClient) {
            // allow nulls as targets
            if(a.targets != null) for(int i = 0; i < a.targets.Count; i++)
                	if(a.targets[i])
                    	pvids.Add(a.targets[i].photonView.viewID);

			// Highlights
			if(highlights != null) for(int i = 0; i < highlights.Length; i++)
					if(highlights[i])
						hvids.Add(highlights[i].photonView.viewID);

			int index = 0;
			bool isDivision = false;
			a.GetAbilityIndex(out index, out isDivision);

			photonView.RPC("RPC_PlayAbilityFX", PhotonTargets.All, pvids.ToArray(), hvids.ToArray(), index, isDivision);
		}
	}


    /// <summary>
    /// This base version selects the active ability for -1 and otherwise the triggered ability at
    /// that index. It ignores isDivision.
    /// </summary>
    public virtual Ability GetAbility(int index, bool isDivision) {
        if(index == -1) return this.activeAbility;
        return this.triggeredAbilities[index];
    }

	[PunRPC]
    public virtual void RPC_PlayAbility(int[] targetIDs, int index, int optionalParameter) {
        List<Card> targets = new List<Card>();
		// Each ID must belong to an object that still exists with a Card component, because Find's
		// result is dereferenced directly.
		foreach(int i in targetIDs) targets.Add(PhotonView.Find(i).GetComponent<Card>());
        
        Ability a = (index == -1) ? this.activeAbility : (this.triggeredAbilities[index]);

        if(!a) {
            Debug.LogError("Cant find ability");
            return;
        }
        // Only the master logs the play, so the log entry appears once.
        if(PhotonNetwork.isMasterClient)
            a.LogAbilityBeforeResolve(targets, optionalParameter);

        // An empty target list is passed as null rather than as an empty array.
        if(targets.Count == 0) a.Resolve((Card[])null, optionalParameter);
        else a.Resolve(targets.ToArray(), optionalParameter);
    }

	[PunRPC]
    protected virtual void RPC_PlayAbilityFX(int[] targetIDs, int[] highlightIDs, int index, bool isDivision) {
        List<Card> targets = new List<Card>();
        foreach(int i in targetIDs) targets.Add(PhotonView.Find(i).GetComponent<Card>());
        List<Card> highlights = new List<Card>();
        foreach(int i in highlightIDs) highlights.Add(PhotonView.Find(i).GetComponent<Card>());

        Ability a = GetAbility(index, isDivision);
        if(!a) {
            Debug.LogError("Cant find ability");
            return;
        }

        a.PlayEffect(targets, highlights);
    }

	/// <summary>
	/// Equipment is unequipped and trashed first. With no target the card goes to its owner's deck
	/// trash; with no owner either, it logs an error and returns before the CARD_TRASHED
	/// announcement.
	/// </summary>
	public virtual void Trash(CardContainer target = null, bool force = false) {
		UnequipAll();

		if(target == null) {
			if(owner == null) {
				Debug.LogErrorFormat(this, "Trash called on card ({0}) with no target or owner, failing!", this);
				return;
			}
			owner.deck.Trash(this);
		}
		else target.Trash(this);
			
		NotificationCenter.NetAnnounce(Notification.CARD_TRASHED, this);
	}

	/// <summary>
	/// Equipment is stripped even from a card that is already burned, before the early return. A
	/// first burn announces it, clears the owner through the networked Owner setter, drops the
	/// combat references and, on the master, hands the card to Limbo.
	/// </summary>
	public virtual void Burn() {
		UnequipAll();
		if(isBurned) return;
		NotificationCenter.NetAnnounce(Notification.CARD_BURNED, this);
		this.Owner = null;
		isBurned = true;
		lastCombat = null;
		lastAttacker = null;
		if(PhotonNetwork.isMasterClient) 
			Limbo.Burn(this);
	}

	public bool IsInTrash {
		get{
			// Only cards in their container's trash count; a card with no container is never in
			// the trash.
			return container && container.TrashIndexOf(this) != -1;
		}
	}

	#region Equips

	/// <summary>
	/// The RPC is sent only when the item is not already on this card, and equipee is then set
	/// locally.
	/// </summary>
	public void Equip(ItemCard c) {
		if(c.equipee != this) {
			photonView.RPC("RPC_Equip", PhotonTargets.All, c.photonView.viewID);
			c.equipee = this;
		}
	}

	public void Unequip(ItemCard c) {
		if(c.equipee == this) {
			photonView.RPC("RPC_Unequip", PhotonTargets.All, c.photonView.viewID);
			c.equipee = null;
		}
	}

	public bool CanEquip(ItemCard equip) {
		foreach(ItemCard c in equipment) {
			// Counts traits that the new item shares with an existing item and that are also in
			// collidingTraits. For example, two ARMOR items give a count of 1 and are refused, but
			// traits outside collidingTraits never block.
			int collidingTraitCount = equip.traits.Intersect(c.traits.Intersect(collidingTraits)).Count();
			if(collidingTraitCount > 0)
				return false;
		}
		return true;
	}

	/// <summary>
	/// The loop ends only because Unequip's RPC removes each item from equipment. Each removed item
	/// is trashed.
	/// </summary>
	public void UnequipAll() {
		while(equipment.Count > 0) {
			ItemCard c = equipment[0];
			Unequip(c);
			c.Trash();
		}
	}

	[PunRPC]
	protected void RPC_Equip(int viewID) {
		ItemCard c = PhotonView.Find(viewID).GetComponent<ItemCard>();
		if(!c) {
			Debug.Log("Equip called for non-equip or null viewID: " + viewID);
			return;
		}
		// Refuses items that already have an equipee, so an item is never attached to two cards.
		if(c.equipee) {
			Debug.LogError("Equip called for card equipped to something else: " + c.equipee);
			return;
		}
		equipment.Add(c);
		// Stat bonuses are changed only on the master. Other peers get the new totals through
		// OnPhotonSerializeView, which avoids applying the bonus twice.
		if(PhotonNetwork.isMasterClient) {
			hp += c.hp;
			power += c.power;
			armorValue += c.armorValue;
		}
		// The item's OnDeath, OnAfterDeath, OnAttack, OnBeforeAttack and OnTakeDamage handlers now
		// also fire for this card. No other event is copied.
		CopyEquipEvents(c);
		c.equipee = this;
		view.Attach(c.view);
	}

	[PunRPC]
	protected void RPC_Unequip(int viewID) {
		ItemCard c = PhotonView.Find(viewID).GetComponent<ItemCard>();
		if(!c) return;
		// An item that is not on this card is logged and ignored, so its stats are never
		// subtracted twice.
		if(!equipment.Remove(c))
		{
			Debug.LogError("Unequip called on equip that wasn't equipped: " + c);
			return;
		}
		if(PhotonNetwork.isMasterClient) {
			hp -= c.hp;
			power -= c.power;
			armorValue -= c.armorValue;
		}
		RemoveEquipEvents(c);
		c.equipee = null;
		view.DeAttach(c.view);
	}

	#endregion

	#region Combat

	/// 
	/// Resolves combat.
	/// 
	/// <param name="ctx">A combat context which will have all relevant info for this combat.</param>
	public static void ResolveCombat(CombatCtx ctx) {
		// Nortec strikes, then hive. Which side actually attacks comes from the flags on ctx, and
		// each attack increments that card's combatsThisRound, which ends FirstStriking for later
		// combats.
		int dmgDealt = -1;

		// nortec attacks first
		if(ctx.nortecAttacks) {
			ctx.nortecCard.combatsThisRound++;
			dmgDealt = ctx.nortecCard.Attack(ctx.hiveCard);
			// A Nortec trampler passes the excess returned by Attack to the hive card just behind
			// its target. For example, power 5 against a hive card with 2 HP left sends 3 to the
			// next card.
			if(ctx.nortecCard.trampler && dmgDealt > 0 && ctx.lane.hiveLane.Count > 1) {
				Card next = ctx.lane.hiveLane[ctx.lane.hiveLane.IndexOf(ctx.hiveCard) + 1];
				if(next) next.TakeDamage(ctx.nortecCard, dmgDealt);
			}
		}

		dmgDealt = -1;

		// then hive
		if(ctx.hiveAttacks) {
			ctx.hiveCard.combatsThisRound++;
			dmgDealt = ctx.hiveCard.Attack(ctx.nortecCard);
			// The excess from a hive trampler goes to the next Nortec troop. With no troop left,
			// it hits the base only when trampleBase is set.
			if(ctx.hiveCard.trampler && dmgDealt > 0) {
				Card target = ctx.lane.NextTroop(ctx.nortecCard, false, false);
				if(target) target.TakeDamage(ctx.hiveCard, dmgDealt);
				else {
					// no target, damage base instead
					if(ctx.hiveCard.trampleBase) {
						Game.DealBaseDamage(dmgDealt);
					}
				}
			}
		}
	}

	/// 
	/// Attack the specified card with this card.
	/// 
	/// <param name="target">Target.</param>
	public virtual int Attack(Card target) {
		// Initialize the ctx as before attack since it can change power
		ProcCtx ctx = new ProcCtx(this, target, ProcType.ON_BEFORE_ATTACK, power, true);

		// OnBeforeAttack handlers can change ctx.damage, which starts at power. The changed value
		// is what the target receives.
		if(OnBeforeAttack != null) OnBeforeAttack(ctx);

		Debug.Log(name + " is attacking " + target + " with power " + ctx.damage);

		// Take damage should call attack if were in combat, so no need to call target.OnAttack ourselves
		int damageDealt = target.TakeDamage(this, ctx.damage, true, true);
		return damageDealt;
	}

	/// <summary>
	/// Fires OnOverrun and returns power as it stood, whatever the handlers do to the context.
	/// </summary>
	public virtual int Overrun() {
		if(OnOverrun != null) OnOverrun(new ProcCtx(this, null, ProcType.ON_BASE_DAMAGE, power, false));
		return power;
	}

	/// <summary>
	/// Runs armor and prevention twice. The first pass works out the damage that OnBeforeTakeDamage
	/// handlers see, and then prevention is restored. Whatever the handlers removed is subtracted
	/// from the original, and the second pass applies armor and prevention for real. Example: dmg
	/// 5, armor 1, prevention 2 gives 2 in the first pass; a handler lowers it to 1, so the
	/// original becomes 4; the second pass gives 4-1=3, prevention absorbs 2, 1 damage lands and
	/// prevention ends at 0.
	/// </summary>
	public int TakeDamage(Card attacker, int dmg, bool shouldProc = true, bool isCombatDmg = false) {
		int dmgPrevented = this.dmgPrevention;
		int dmgOriginal = dmg;
		// A dmg of -99 is replaced by Game.Wave for the amount the second pass applies.
		dmgOriginal = dmgOriginal == -99 ? Game.Wave : dmgOriginal;

		if(type == CardType.NORTEC_TROOP || type == CardType.HIVE) {
			dmg -= armorValue;
			if(dmg < 0) dmg = 0;
			
			if(this.dmgPrevention > 0 && dmg > 0) {
				// check for bypasses
				if(!attacker.ignoresDmgPrevention) {
					this.dmgPrevention -= dmg;

					if(this.dmgPrevention <= 0) {
						// Prevention went negative by the damage it could not absorb, so the
						// leftover is its absolute value. For example, 2 prevention against 3
						// damage leaves -1, so 1 gets through.
						dmg = Mathf.Abs(this.dmgPrevention); 
						this.dmgPrevention = 0;
					}
					else {
						dmg = 0;
					}
				}
				// Any remaining prevention is spent after one hit, even when the hit was smaller.
				// The attacker's ignoresDmgPrevention skips the absorption but still clears
				// prevention.
				this.dmgPrevention = 0;
			}
		}

		if(shouldProc && OnBeforeTakeDamage != null) {
			ProcCtx beforeCtx = new ProcCtx(attacker, this, ProcType.ON_BEFORE_TAKE_DAMAGE, dmg, isCombatDmg);
			OnBeforeTakeDamage(beforeCtx);
			dmgOriginal -= dmg - beforeCtx.damage;
			dmg = beforeCtx.damage;
		}

		// Any damage that survives the first pass reveals the card.
		if(dmg > 0) StartCoroutine(Reveal());

		this.dmgPrevention = dmgPrevented;
		dmg = dmgOriginal;

		int excessDmg = 0;

		// The attacker is recorded only while the card is alive, so a later hit on a dead card
		// does not change who gets credit in Die.
		if(!IsDead) lastAttacker = attacker;

		if(type == CardType.NORTEC_TROOP || type == CardType.HIVE) {
			dmg -= armorValue;
			if(dmg < 0) dmg = 0;
			
			if(this.dmgPrevention > 0 && dmg > 0) {
				// check for bypasses
				if(!attacker.ignoresDmgPrevention) {
					this.dmgPrevention -= dmg;

					if(this.dmgPrevention <= 0) {
						dmg = Mathf.Abs(this.dmgPrevention); 
						this.dmgPrevention = 0;
					}
					else {
						dmg = 0;
					}
				}
				this.dmgPrevention = 0;
			}
				
			// Only damage up to the current HP is stored. For example, 5 damage at 2 HP left
			// stores 2 and returns 3 as excess.
			if(dmg > currentHP) excessDmg = dmg - currentHP;
			dmg -= excessDmg;
			
			Chat.SystemMsg(String.Format("{0} took {1} damage from {2}", this.LogFullName(), dmg, attacker.LogFullName()));

			damage += dmg;
		}

		ProcCtx ctx = new ProcCtx(attacker, this, ProcType.ON_TOOK_DAMAGE, dmg, isCombatDmg, excessDmg);


		// for onTakeDamage card effects (Barkberry)
		if(OnTakeDamage != null && shouldProc && dmg > 0) {
			OnTakeDamage(ctx);
		}

		if(type == CardType.NORTEC_TROOP || type == CardType.HIVE) {
			// for attacking cards on_attack effects (Grom'bock)
			if(isCombatDmg && shouldProc && attacker.OnAttack != null) {
				ctx.type = ProcType.ON_ATTACK;
				attacker.OnAttack(ctx);
			}

			if(ctx.damage > 0) {
				if(attacker.OnAttackDamage != null) {
					ctx.type = ProcType.ON_ATTACK_DAMAGE;
					attacker.OnAttackDamage(ctx);
				}
			}

			// damage still must be applied to clients so they know how much health this card has (Blips)
			ctx.type = ProcType.ON_TOOK_DAMAGE;
			// Clients are told the full hit, landed plus excess, and the view displays it.
			photonView.RPC("RPC_TookDamage", PhotonTargets.All, ctx.damage + ctx.excessDamage);
		}
		// items can be "damaged" if they are deployable items (blips. feeler probes) 
		else if(dmg > 0 && type == CardType.ITEM) {
			ItemCard item = this as ItemCard;
			if(item.isDeployable && item.id != CardID.HARPY_BIO_MECH_WINGS) {
				photonView.RPC("RPC_TookDamage", PhotonTargets.All, dmg);
				if(isCombatDmg && attacker.OnAttack != null) attacker.OnAttack(new ProcCtx(attacker, this, ProcType.ON_ATTACK, dmg, true));
				item.Trash(null, false);
			}
		}
		// VOID_MINE returns the damage it received as its excess.
		if(id == CardID.VOID_MINE) excessDmg = dmg;
		return excessDmg;
	}



	/// 
	/// Takes simple combat damage from attacker and damages this card.
	/// This method is wrapped in order to send the attacker in all cases.
	/// 
	/// <param name="attacker">The attacker who dealt damage.</param>
	/// <param name="shouldProc">If set to <c>true</c> this proc will propogate to OnAttack.</param>
	public int TakeDamage(Card attacker, bool shouldProc = true) {
		// Counts as combat damage, with the attacker's current power as the amount.
		return TakeDamage(attacker, attacker.power, shouldProc, true);
	}

	#endregion

	#region Properties

	// returns whether or not this card will strike first, which occurs if it is the first combat facing an opponent
	public bool FirstStriking {
		get {
			return firstStriker && combatsThisRound == 0;
		}
	}
	
	// initiative is either 1, 0, or -1 based on FirstStriking/slowStriker combination
	public int Initiative {
		get {
			// Gives 1 for a first striker on its first combat, -1 for a slow striker past that
			// point, and 0 when both or neither apply. A first striker that is also slow gives 0.
			if(FirstStriking) return (slowStriker ? 0 : 1);
			return slowStriker ? -1 : 0;
		}
	}

	public bool IsDead {
		get{
			// Only troop and hive cards can die. For example, hp 3 with damage 3 is dead unless
			// invulnerable.
			return (type == CardType.NORTEC_TROOP || type == CardType.HIVE) && (damage >= hp) && !invulnerable;
		}
	}

	public bool IsAlive {
		get {
			return !IsDead;
		}
	}

	public int currentHP {
		get { return hp - damage; }
	}

	public virtual string PowerString {
		get {
			return power.ToString();
		}
	}
	public virtual string HPString {
		get {
			return currentHP.ToString();
		}
	}

	#endregion
	#region Death and reviving

	/// <summary>
	/// Runs only on the master, for an active card, once per death. OnDeath handlers run before the
	/// death check and may leave the card alive; in that case died is reset so that a later Die can
	/// run again. The killer's OnWillKill and OnKill fire only in the COMBAT phase. A card burned
	/// by then skips OnAfterDeath, the CARD_KILLED announcement and OnKill.
	/// </summary>
	public void Die() {
		if(died) return;
		if (!gameObject.activeInHierarchy)
			return;
		if (!PhotonNetwork.isMasterClient)
			return;
		died = true;
		
		if(OnDeath != null) OnDeath(new ProcCtx(this, null, ProcType.ON_DEATH, 0));
		if(IsDead) {
			NotificationCenter.NetAnnounce(Notification.CARD_WOULD_BE_KILLED, this);
		    if(Game.currentPhase == GamePhase.COMBAT && lastAttacker != null && lastAttacker.OnWillKill != null) lastAttacker.OnWillKill(new ProcCtx(lastAttacker, this, ProcType.ON_WILL_KILL, 0));

            if(!isBurned) {
				if(OnAfterDeath != null) OnAfterDeath(new ProcCtx(this, null, ProcType.ON_AFTER_DEATH, 0));
				NotificationCenter.NetAnnounce(Notification.CARD_KILLED, this);
                if(Game.currentPhase == GamePhase.COMBAT && lastAttacker != null && lastAttacker.OnKill != null) lastAttacker.OnKill(new ProcCtx(lastAttacker, this, ProcType.ON_KILL, 0));
            }
		} else {
			died = false;
		}
		lastAttacker = null;
		lastCombat = null;
	}

	/// <summary>
	/// Clears the death and burn flags, optionally refills the active ability's round uses, and
	/// heals fully, since Heal with no argument sets damage to 0.
	/// </summary>
	public void Ressurect(bool resetAbility = true) {
		this.died = false;
		this.isBurned = false;
		if(resetAbility && this.activeAbility) this.activeAbility.usesThisRound = 0;
		Heal();
	}

	public virtual void RefreshAbilities() {
		// The master forwards the call once. On other peers, RPC_RefreshAbilities calls this
		// method again, but the isMasterClient check stops it from forwarding a second time.
		if(PhotonNetwork.isMasterClient) {
			photonView.RPC ("RPC_RefreshAbilities", PhotonTargets.Others);
		}
		if(this.activeAbility) this.activeAbility.usesThisRound = 0;
		foreach(Ability a in this.triggeredAbilities) {
			a.usesThisRound = 0;
		}
	}

	[PunRPC]
	protected void RPC_RefreshAbilities()
	{
		RefreshAbilities();
	}
	#endregion

	/// <summary>
	/// A negative amount (the default) heals fully. Otherwise damage is reduced and clamped at 0. A
	/// healer whose owner is MED_BAY from wave 3 on heals 1 more: healing 2 on 3 damage leaves 0.
	/// </summary>
	public virtual void Heal(int healing = -1, Card healer = null) {
		if(healing < 0) {
			damage = 0;
		}
		else {
			if(healer != null && healer.owner != null && healer.owner.id == CardID.MED_BAY && Game.wave >= 3) healing++;
			damage -= healing;
			if(damage < 0) damage = 0;
		}
	}

	/// <summary>
	/// Still applies locally on non-master peers, but only logs a warning there. When prevention is
	/// positive, healer and its owner must be non-null, because the MED_BAY bonus check reads them
	/// directly.
	/// </summary>
	public virtual void DamagePrevention(int prevention, Card healer) {
		if(!PhotonNetwork.isMasterClient)
			Debug.LogWarning("DamagePrevention called in non-master client! Won't propagate.");
		if(prevention > 0) {
			if(healer.owner.id == CardID.MED_BAY && Game.wave >= 3) prevention++;
			dmgPrevention += prevention;
		}
	}

	public int DmgPrevention {
		get { return dmgPrevention; }
	}


	/// <summary>
	/// Multicast delegate addition attaches the item's current handler lists to this card.
	/// RemoveEquipEvents takes off the same lists, so both need the item's handlers to be unchanged
	/// in between.
	/// </summary>
	protected void CopyEquipEvents(Card other) {
		this.OnDeath += other.OnDeath;
		this.OnAfterDeath += other.OnAfterDeath;
		this.OnAttack += other.OnAttack;
		this.OnBeforeAttack += other.OnBeforeAttack;
		this.OnTakeDamage += other.OnTakeDamage;
	}
	protected void RemoveEquipEvents(Card other) {
		this.OnDeath -= other.OnDeath;
		this.OnAfterDeath -= other.OnAfterDeath;
		this.OnAttack -= other.OnAttack;
		this.OnBeforeAttack -= other.OnBeforeAttack;
		this.OnTakeDamage -= other.OnTakeDamage;
	}

	/// <summary>
	/// The setter changes nothing locally: every peer sets owner in RPC_SetOwner. Null is sent as
	/// -1. Assigning the current owner sends nothing.
	/// </summary>
	public Division Owner {
		get {
			return owner;
		}
		set {
			if(owner != value) {
				int divisionID = value == null ? -1 : (int)value.id;
				photonView.RPC("RPC_SetOwner", PhotonTargets.All, divisionID);
			}
		}
	}

	[PunRPC]
	protected void RPC_SetOwner(int divisionID) {
		if(divisionID == -1) {
			owner = null;
		} else {
			// A division ID that matches no entry in Game.instance.divisions leaves the previous
			// owner in place.
			foreach(Division d in Game.instance.divisions) {
				if((int)d.id == divisionID) {
					this.owner = d;
					break;
				}
			}
		}
	}

	[PunRPC]
	protected void RPC_TookDamage(int dmg) {
		view.TookDamage(dmg);
	}

	/// <summary>
	/// Does nothing when the card is already in the requested state. The master mirrors the change
	/// to other peers, which only play the view animation. OnBeforeReveal and the HIVE_REVEALED
	/// announcement run only when revealing with resolveFX. The coroutine finishes when the view's
	/// reveal finishes.
	/// </summary>
	public IEnumerator Reveal(bool reveal = true, bool resolveFX = true) {
		if(revealed == reveal) yield break;

		revealed = reveal;
		if(PhotonNetwork.isMasterClient)
			photonView.RPC("RPC_Reveal", PhotonTargets.Others, reveal);

		if(revealed && resolveFX) {
			if(OnBeforeReveal != null) OnBeforeReveal(new ProcCtx(this, null, ProcType.ON_BEFORE_REVEAL, 0));
			if(PhotonNetwork.isMasterClient && type == CardType.HIVE) {
				NotificationCenter.NetAnnounce(Notification.HIVE_REVEALED, this);
			}
		}
		yield return view.StartCoroutine(view.Reveal(reveal));
	}

	[PunRPC]
	public void ClientReveal(bool reveal = true, bool resolveFX = true) {
		if(!PhotonNetwork.isMasterClient) {
			photonView.RPC("ClientReveal", PhotonTargets.MasterClient, reveal, resolveFX);
		} else {
			StartCoroutine(Reveal(reveal, resolveFX));
		}
	}

	[PunRPC]
	protected void RPC_Reveal(bool reveal) {
		view.StartCoroutine(view.Reveal(reveal));
	}

	/// <summary>
	/// Invokes the whole OnReveal list once at least one subscribed TriggeredAbility passes
	/// CheckWeather, and not at all when the reveal was canceled.
	/// </summary>
	public void ResolveRevealFXs() {
		if(!revealCanceled && HasRevealFX) {
			OnReveal(new ProcCtx(this, null, ProcType.ON_REVEAL, 0));
		}
	}
	
	#region Initialization and destruction

	[PunRPC]
	protected void RPC_RemoveFromGame() {
		// Every peer despawns its pooled effects, but only the master destroys the networked
		// object.
		DespawnPooledPrefabs();
		if(PhotonNetwork.isMasterClient)
			PhotonNetwork.Destroy(gameObject);
	}

	[PunRPC]
	protected void RPC_SetAlternateCard(int viewID, bool disable)
	{
		PhotonView pView = PhotonView.Find(viewID);
		this.alternateCard = pView.GetComponent<Card>();
		if(disable)
			this.alternateCard.view.gameObject.SetActive(false);
	}

	/// <summary>
	/// Handlers whose target is not a TriggeredAbility never make this true.
	/// </summary>
	public bool HasRevealFX {
		get {
			if(OnReveal == null) return false;
			foreach(System.Delegate del in OnReveal.GetInvocationList()) {
				TriggeredAbility t = del.Target as TriggeredAbility;
				if(t != null && t.CheckWeather()) return true;
			}
			return false;
		}
	}

	public virtual void RemoveFromGame() {
		this.photonView.RPC("RPC_RemoveFromGame", PhotonTargets.All);
	}

	/// <summary>
	/// The view is destroyed too, because the card's transform is parented under it.
	/// </summary>
	protected void OnDestroy() {
		Card.cards.Remove(this);
		DespawnPooledPrefabs();
		if(view) Destroy(view.gameObject);
	}

	protected void OnLeftRoom() {
		DespawnPooledPrefabs();
		if(view) Destroy(view.gameObject);
	}

	/// <summary>
	/// Prefers the view, whose hierarchy includes this card, so pooled objects under both receive
	/// Despawn. Objects without a Despawn method are skipped silently.
	/// </summary>
	protected void DespawnPooledPrefabs() {
		if(view) view.BroadcastMessage("Despawn", SendMessageOptions.DontRequireReceiver);
		else BroadcastMessage("Despawn", SendMessageOptions.DontRequireReceiver);
	}

	
	/// <summary>
	/// Clears prevention on every registered card, skipping entries whose objects are already
	/// destroyed.
	/// </summary>
	public static void ZeroDmgPrevention() {
		foreach(Card c in cards) {
			if(c) c.dmgPrevention = 0;
		}
	}

	#endregion

	/// <summary>
	/// Logs an error and returns null when the view is missing or has no Card.
	/// </summary>
	public static Card FindByPhotonViewID(int photonViewId) {
		PhotonView pView = PhotonView.Find(photonViewId);
		if(!pView) {
			Debug.LogError("Tried to find a card with photonViewID" + photonViewId + " and failed!");
			return null;
		}
		Card c = pView.GetComponent<Card>();
		if(!c) {
			Debug.LogError("PhotonViewID" + photonViewId + " does not have a Card component!");
			return null;
		}
		return c;
	}

	public static Card LoadByID(CardID id) {
		Card card = Resources.Load<Card>(Card.PathForID(id));
		if(!card)
			Debug.LogError("Could not find Card resource: " + id);
		return card;
	}
	/// <summary>
	/// Resource path built from the ID range folder and the enum name. For example, an ID with
	/// value 1500 resolves under Cards/Items/.
	/// </summary>
	public static string PathForID(CardID id) {
		string basePath = "Cards/";
		return basePath + FolderForID(id) + id.ToString();
	}

	/// <summary>
	/// Only the master may spawn cards. They are created as scene objects far from the play area,
	/// at 1000,1000,1000.
	/// </summary>
	public static Card InstantiateByID(CardID id) {
		if(!PhotonNetwork.isMasterClient) {
				Debug.LogError("Card Instantiation called on a client, this is a BUG.");
				return null;
		}
		GameObject subject = PhotonNetwork.InstantiateSceneObject(Card.PathForID(id), new Vector3(1000, 1000, 1000), Quaternion.identity, 0, null);
		Card card = subject.GetComponent<Card>();	
		return card;
	}

	/// <summary>
	/// IDs below 1000 map to Troops; 3000 to 3999 are split between Hive and Brood by IsDreadmire;
	/// 4100 and above all map to Weather.
	/// </summary>
	public static string FolderForID(CardID id) {
		string dir = string.Empty;
		if((int)id < 1000) dir = "Troops/";
		if((int)id >= 1000 && (int)id < 2000) dir = "Items/";
		if((int)id >= 2000 && (int)id < 3000) dir = "Divisions/";
		if((int)id >= 3000 && (int)id < 4000) dir = (!id.IsDreadmire()) ? "Hive/" : "Brood/";
		if((int)id >= 4000 && (int)id < 4100) dir = "Xenosathem/";
		if((int)id >= 4100) dir = "Weather/";
		return dir;
	}

	/// <summary>
	/// Only 4100 to 4106 are WEATHER. Any ID above 4106 falls through to RESOURCE, even though
	/// FolderForID puts it in Weather.
	/// </summary>
	public static CardType CardTypeForID(CardID id) {
		if((int)id < 1000) return CardType.NORTEC_TROOP;
		if((int)id >= 1000 && (int)id < 2000) return CardType.ITEM;
		if((int)id >= 2000 && (int)id < 3000) return CardType.DIVISION;
		if((int)id >= 3000 && (int)id < 4000) return CardType.HIVE;
		if((int)id >= 4000 && (int)id < 4100) return CardType.RESOURCE;
		if((int)id >= 4100 && (int)id <= 4106) return CardType.WEATHER;

		return CardType.RESOURCE;
	}

	#region LOGGING
	public Color LogColor {
		get {
			Color col = Color.white;
			switch(type) {
				case CardType.NORTEC_TROOP: col = new Color32( 0, 102, 255, 255); break; // blue
				case CardType.ITEM:         col = new Color32( 0, 221,   0, 255); break; // green
				// A hive-type card that is a Troop gets the Nortec blue; every other hive card
				// gets red.
				case CardType.HIVE:         col = (this is Troop) ? new Color32( 0, 102, 255, 255) : new Color32(221, 0, 0, 255); break; // blue or red;
				case CardType.DIVISION:     col = Color.yellow; break;
			}
			return col;
		}
	}

	/// <summary>
	/// Empty unless the chosen container is a lane. Hive containers report the card's 1-based
	/// position in the container, and lane slots report the slot's 1-based position among its
	/// lane's Nortec slots.
	/// </summary>
	public string LogContainer(bool previous = false) {
		CardContainer cc = previous ? previousContainer : container;
		string result = string.Empty;
		if(cc && cc.type == ContainerType.LANE) {
			result += "zone ";
			if(cc is HiveContainer) result += cc.cards.IndexOf(this) + 1;
			else if(cc is LaneSlot) result += (cc as LaneSlot).lane.nortecSlots.IndexOf(cc as LaneSlot) + 1;
		}

		return result;
	}

	public string LogFullName(bool full = true, bool previous = false) {
		string result = this.title.ToUpper();
		// Hides the title of an unrevealed hive card in any container except limbo.
		if(!this.revealed && this.type == CardType.HIVE && container && container.type != ContainerType.LIMBO) {
			result = "ENEMY";
		}
		if(!full) return result;
		else {
			// Wraps the name in a color rich-text tag, with the zone in parentheses when there is
			// one.
			result = "<color=" + this.LogColor.ToHex() + ">" + result;	
			string logContainer = this.LogContainer(previous);
			if(!string.IsNullOrEmpty (logContainer)) {
				result = result + " (" + logContainer + ")";
			}
			result = result + "</color>";
		}
		return result;
	}
	#endregion

}
