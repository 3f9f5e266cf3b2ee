/*
 * A player's division card owns that player's deck, hand, deployment lane and division container,
 * and keeps its own networked counters and division abilities. SetupGame creates the shared lane,
 * hand and container objects as scene objects. Their view IDs are then sent by RPC, and
 * RPC_SetData fills the matching fields on every client. Abilities are played by sending their
 * index in activeAbilities through an RPC, and each client resolves them locally. DivisionState
 * takes a snapshot that can be compared or restored. The static activeDivision points to the local
 * player's division.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using ExtensionMethods;
using Object = UnityEngine.Object;

public class Division : Card
{
    public ItemTrait startingTrait = ItemTrait.NONE;

    public Color color;
    public Sprite squareIcon, smallArt;
    public CardID[] startingCards;

    public int[] abilitiesHeight = new int[0];
    
    public Xenoshyft.Player controller;
    public CardContainer deck, hand, divisionContainer;
    public DivisionLane lane;
    /// <summary>
    /// Holds the division's currency. It is read through Xenosathem, whose setter updates this
    /// field and every client's copy.
    /// </summary>
    protected int xenosathem;
    /// <summary>
    /// Reduces the number of cards drawn by the next DrawTo6, which then sets it back to zero.
    /// </summary>
    protected int drawDebuff;
    /// <summary>
    /// Set in OnPhotonInstantiate only for the division whose controller IsMe. NortecCard.CanPlay
    /// reads its Xenosathem.
    /// </summary>
    public static Division activeDivision;
    /// <summary>
    /// Starts as prefab references that InitAbilities replaces with clones. The slot index is the
    /// ID sent over the network when an ability is played. Slots may be null, and every loop here
    /// skips null slots.
    /// </summary>
    public Ability[] activeAbilities;
    /// <summary>
    /// A serializable snapshot of one division: its ID, counters, container and lane states, and
    /// the states of all three kinds of ability. It is used to restore a division or to check two
    /// snapshots for equality.
    /// </summary>
    [Serializable]
    public class DivisionState : IEquatable<DivisionState>
    {
        public CardID id;
        public CardContainer.State deck, hand;
        public DivisionLane.State lane;
        public int xenosathem, drawDebuff;
        public Ability.State[] activeAbilities;
        public Ability.State[] triggeredAbilities;
        public Ability.State activeAbility;
		/// <summary>
		/// A null slot in activeAbilities stays null in the snapshot, so indices keep lining up
		/// with the live array. activeAbility stays null when the division has none.
		/// </summary>
		public DivisionState(Division d)
        {
            id = d.id;
            deck = new CardContainer.State(d.deck);
            hand = new CardContainer.State(d.hand);
            lane = new DivisionLane.State(d.lane);
            xenosathem = d.xenosathem;
            drawDebuff = d.drawDebuff;
            activeAbilities = new Ability.State[d.activeAbilities.Length];
            for (int i = 0; i < activeAbilities.Length; i++)
            {
                if (d.activeAbilities[i])
                {
                    activeAbilities[i] = d.activeAbilities[i].GetState();
                }
            }

            triggeredAbilities = new Ability.State[d.triggeredAbilities.Count];
            for (int i = 0; i < triggeredAbilities.Length; i++)
            {
                triggeredAbilities[i] = d.triggeredAbilities[i].GetState();
            }

            if (d.activeAbility)
                activeAbility = d.activeAbility.GetState();
        }

        /// <summary>
        /// Checks run from cheap to costly: ID, then counters, then abilities, then containers. The
        /// first mismatch among the abilities or containers is logged by name before the method
        /// returns false.
        /// </summary>
        public bool Equals(DivisionState other)
        {
            if (other == null)
                return false;
            if (this.id != other.id)
                return false;
            if (this.xenosathem != other.xenosathem ||
                this.drawDebuff != other.drawDebuff)
                return false;

            // SequenceEqual compares element by element with each Ability.State's own equality, so
            // both arrays must match in length and order.
            if (!this.activeAbilities.SequenceEqual(other.activeAbilities))
            {
                Debug.LogError("activeAbilities");
                return false;
            }
            if (!this.triggeredAbilities.EqualEnumerables(other.triggeredAbilities))
            {
                Debug.LogError("triggeredAbilities " + this.id);
                return false;
            }
            // A null activeAbility matches only a null one on the other side.
            if (this.activeAbility != null ? !this.activeAbility.Equals(other.activeAbility) :
                other.activeAbility != null)
            {
                Debug.LogError("activeAbility");
                return false;
            }

            if (!this.deck.Equals(other.deck))
            {
                Debug.LogError("deck");
                return false;
            }
            if (!this.hand.Equals(other.hand))
            {
                Debug.LogError("hand");
                return false;
            }
            if (!this.lane.Equals(other.lane))
            {
                Debug.LogError("lane");
                return false;
            }

            return true;
        }
    }
    
    /// <summary>
    /// Containers and lane are loaded first with the flag set to true. LoadAbilitiesState then
    /// loads them again with the flag set to false before restoring abilities, so a full restore
    /// runs two passes. The lane's owner is reassigned after each pass.
    /// </summary>
    public void LoadState( DivisionState s )
    {
        deck.LoadState(s.deck, true);
        hand.LoadState(s.hand, true);
        lane.LoadState(s.lane, true);
        lane.ReassignOwner();

        xenosathem = s.xenosathem;
        drawDebuff = s.drawDebuff;

        LoadAbilitiesState(s);
	}
    /// <summary>
    /// Abilities are restored by position. A live slot without a matching snapshot entry keeps its
    /// current state. Snapshot entries beyond the live count are ignored, as are null live slots.
    /// </summary>
    public void LoadAbilitiesState( DivisionState s )
    {
        deck.LoadState(s.deck, false);
        hand.LoadState(s.hand, false);
        lane.LoadState(s.lane, false);
        lane.ReassignOwner();

        // abilities
        for (int i = 0; i < activeAbilities.Length; i++)
        {
            if( activeAbilities[i] && 
                s.activeAbilities.Length > i )
            {
                activeAbilities[i].LoadState(s.activeAbilities[i]);
            }
        }
        // A null triggeredAbilities array in the snapshot is tolerated here; the loop then loads
        // nothing.
        for (int i = 0; i < triggeredAbilities.Count; i++)
        {
            if (s.triggeredAbilities != null &&
                s.triggeredAbilities.Length > i)
            {
                triggeredAbilities[i].LoadState(s.triggeredAbilities[i]);
            }
        }
        if(activeAbility != null && s.activeAbility != null)
        {
            activeAbility.LoadState(s.activeAbility);
        }
    }

    /// <summary>
    /// Creates a view from the DivisionView prefab only if no view is assigned, then lets the base
    /// class set it up.
    /// </summary>
    public override void InitView ()
    {
        if( !view )
            view = Instantiate(DivisionView.CardViewPrefab) as CardView;

        base.InitView();
    }

    protected override void OnPhotonInstantiate()
    {
        base.OnPhotonInstantiate();
        // instantiationData[0] carries the index of the controlling player in
        // Game.instance.players. It has to be supplied by whoever instantiates the division.
        controller = Game.instance.players[(int)photonView.instantiationData[0]];

        if (controller && controller.IsMe)
        {
            // store the active division
            activeDivision = this;
        }
        // The division is registered with Game on every client, whether or not it belongs to the
        // local player.
        Game.AddDivision(this);
    }
    
    /// <summary>
    /// Builds the division's networked board objects. It uses PUN's InstantiateSceneObject, which
    /// runs only on the master client. With addStartingCards, the deck gets 6 XENOSATHEM cards and
    /// 4 copies of militiaID, all set to wave 1 and then shuffled.
    /// </summary>
    public void SetupGame(CardID militiaID, bool addStartingCards = true)
    {
        // deployment lane
        GameObject tempObject = PhotonNetwork.InstantiateSceneObject("Board/DivisionLane", Vector3.zero, Quaternion.identity, 0, null);
        // This local variable, and deck below, hide the fields of the same names. The fields stay
        // unset until RPC_SetData runs.
        DivisionLane lane = tempObject.GetComponent<DivisionLane>();
        lane.Division = this;
        CardContainer deck = lane.deck;
        deck.owner = this;

        if(addStartingCards)
        {
            // starting deck
            for (int i = 0; i < 6; i++)
            {
                tempObject = PhotonNetwork.InstantiateSceneObject(PathForID(CardID.XENOSATHEM), Vector3.zero, Quaternion.identity, 0, null);
                Card tempCard = tempObject.GetComponent<Card>();
                deck.AddCard(tempCard);
                tempCard.wave = 1;
            }
            for (int i = 0; i < 4; i++)
            {
                tempObject = PhotonNetwork.InstantiateSceneObject(PathForID(militiaID), Vector3.zero, Quaternion.identity, 0, null);
                Card tempCard = tempObject.GetComponent<Card>();
                tempCard.wave = 1;
                deck.AddCard(tempCard);
            }
            deck.Shuffle(false);
        }

        // hand
        tempObject = PhotonNetwork.InstantiateSceneObject("Board/HandView", Vector3.zero, Quaternion.identity, 0, null);
        HandView hand = tempObject.GetComponent<HandView>();

        // division container
        tempObject = PhotonNetwork.InstantiateSceneObject("Board/DivisionContainerView", Vector3.zero, Quaternion.identity, 0, null);
        PhotonView divisionContainerView = tempObject.GetComponent<PhotonView>();
        // The division card itself is the content of its own division container.
        divisionContainerView.GetComponent<CardContainerView>().Container.AddCard(this);

        // local instances
        photonView.RPC(
                "RPC_SetData",
                PhotonTargets.All,
                new object[]{ lane.photonView.viewID,
                            hand.Container.photonView.viewID,
                            divisionContainerView.viewID
                        }
        );
        
        // Sent after RPC_SetData with the same targets, so each client sets owner once the
        // references are wired.
        photonView.RPC("LocalSetup", PhotonTargets.All);
    }

    [PunRPC]
    void LocalSetup()
    {
        owner = this;
    }

    /// <summary>
    /// Each non-null slot is swapped for a clone parented to this card. The division then owns its
    /// own ability instances, and the card field points back to it.
    /// </summary>
    protected override void InitAbilities()
    {
        base.InitAbilities();
        for (int j = 0; j < activeAbilities.Length; j++)
        {
            if (!activeAbilities[j])
                continue;
            activeAbilities[j] = Instantiate(activeAbilities[j]) as Ability;
            activeAbilities[j].card = this;
            activeAbilities[j].transform.parent = this.transform;
            activeAbilities[j].transform.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// When the top of the deck is empty, it shuffles and checks again. If the deck is still empty,
    /// it logs a warning and draws nothing.
    /// </summary>
    public void DrawCard()
    {
        if (deck.TopCard == null)
        {
            deck.Shuffle();
        }
        if (deck.TopCard != null)
        {
            hand.AddCard(deck.TopCard);
        } 
        else
        {
            Debug.LogWarning("Empty deck for " + this);
        }
    }

    public void DrawTo6()
    {
        // Example: 2 cards in hand with a debuff of 1 draws 3. A zero or negative result skips the
        // loop.
        int drawAmount = 6 - hand.cards.Count - drawDebuff;
        for (int j = 0; j < drawAmount; j++)
        {
            DrawCard();
        }
        // Resets the field directly rather than through DrawDebuff, so no RPC is sent.
        drawDebuff = 0;
    }

    /// <summary>
    /// Targets are turned into Photon view IDs so they can cross the network. Abilities outside
    /// activeAbilities go to the base card's path. Division abilities are announced and then
    /// resolved by RPC_PlayDivisionAbility on all clients.
    /// </summary>
    public override void PlayAbility (Ability a, int optionalParameter)
    {
        List<int> targetIDs = new List<int>();
        if (a.targets != null)
        {
            foreach (Card target in a.targets)
            {
                targetIDs.Add(target.photonView.viewID);
            }
        }
        int index = IndexOfAbility(a);
        if (index == -1)
        {
            base.PlayAbility(a, optionalParameter);
            return;
        }
        NotificationCenter.NetAnnounce(Notification.ABILITY_PLAYED, this, -1, PhotonTargets.All);
        photonView.RPC("RPC_PlayDivisionAbility", PhotonTargets.All, new object[] { targetIDs.ToArray(), index, optionalParameter });
    }

    /// <summary>
    /// Uses Unity's object equality against each slot and returns the first match, or -1 if none is
    /// found.
    /// </summary>
    public int IndexOfAbility( Ability a )
    {
        int index = -1;
        for( int i = 0; i < activeAbilities.Length; i++ )
        {
            if(activeAbilities[i] == a)
            {
                index = i;
                break;
            }
        }

        return index;
    }

    [PunRPC]
    public virtual void RPC_PlayDivisionAbility(int[] targetIDs, int abilityIndex, int optionalParameter)
    {
        // Rejects an out-of-range index or an empty slot, so a bad index from another client only
        // logs a warning.
        if (abilityIndex < 0 || abilityIndex >= activeAbilities.Length || !activeAbilities[abilityIndex])
        {
            Debug.LogWarning("Invalid division ability index " + abilityIndex + " for " + this);
            return;
        }
        List<Card> targets = new List<Card>();
        if (targetIDs != null)
        {
            // Target IDs whose view or Card can't be found on this client are skipped rather than
            // failing the play.
            foreach (int id in targetIDs)
            {
                PhotonView targetView = PhotonView.Find(id);
                if (!targetView)
                    continue;
                Card targetCard = targetView.GetComponent<Card>();
                if (targetCard)
                    targets.Add(targetCard);
            }
        }
        Ability a = activeAbilities[abilityIndex];
        if (PhotonNetwork.isMasterClient)
        {
            a.LogAbilityBeforeResolve(targets, optionalParameter);
        }
        // An empty target list is passed as null, not as an empty array.
        if (targets.Count == 0)
            a.Resolve(null, optionalParameter);
        else
            a.Resolve(targets.ToArray(), optionalParameter);
        
    }

    /// <summary>
    /// Trades XENOSATHEM cards found in this deck's trash for troop cards. From wave 2, every 3
    /// XENOSATHEM cards are burned for the top card of troop deck 1. From wave 3, every 2
    /// XENOSATHEM3 cards are burned for the top card of troop deck 2. Example: 7 XENOSATHEM in the
    /// trash gives 2 trades and leaves 1 card.
    /// </summary>
    public void TradeXenosathem()
    {
        List<Card> targets = new List<Card>();
        if (Game.wave > 1)
        {
            foreach (Card target in deck.trash)
            {
                if (target.id == CardID.XENOSATHEM)
                {
                    targets.Add(target);
                }
            }
            // Equivalent to Count >= 3 while troop deck 1 has a card to give, so each pass can remove three entries.
            while (targets.Count / 3f >= 1 && Game.troopDecks[1].TopCard)
            {
                Card targetCard = targets[0];
                targets.RemoveAt(0);
                targetCard.Burn();
                targetCard = targets[0];
                targets.RemoveAt(0);
                targetCard.Burn();
                targetCard = targets[0];
                targets.RemoveAt(0);
                targetCard.Burn();
                // The gained card is passed to this deck's Trash, not to the hand.
                deck.Trash(Game.troopDecks[1].TopCard);
            }
        }
        if (Game.wave > 2)
        {
            targets.Clear();
            foreach (Card target in deck.trash)
            {
                if (target.id == CardID.XENOSATHEM3)
                {
                    targets.Add(target);
                }
            }
            // Equivalent to Count >= 2 while troop deck 2 has a card to give.
            while (targets.Count / 2f >= 1 && Game.troopDecks[2].TopCard)
            {
                Card targetCard = targets[0];
                targets.RemoveAt(0);
                targetCard.Burn();
                targetCard = targets[0];
                targets.RemoveAt(0);
                targetCard.Burn();
                deck.Trash(Game.troopDecks[2].TopCard);
            }
        }
    }

    public override bool CanPlay
    {
        get
        {
            // A division card can never be played from a container.
            return false; 
        }
    }
    
    /// <summary>
    /// Also clears the per-round use count of each division ability, which the base refresh does
    /// not cover.
    /// </summary>
    public override void RefreshAbilities()
    {
        base.RefreshAbilities();
        foreach (var a in activeAbilities)
        {
            if (!a)
                continue;
            a.usesThisRound = 0;
        }
    }

    /// <summary>
    /// Runs on every client and wires the lane, its deck, the hand and the division container from
    /// their view IDs. On other clients, this is the only place those fields are set.
    /// </summary>
    [PunRPC]
    void RPC_SetData(int laneID, int handID, int divisionContainerID)
    {
        DivisionLane tempLane = PhotonView.Find(laneID).GetComponent<DivisionLane>();
        lane = tempLane;
        tempLane.Division = this;
        deck = tempLane.deck;
        deck.owner = this;
        hand = PhotonView.Find(handID).GetComponent<CardContainer>();
        this.hand.owner = this;
        this.divisionContainer = PhotonView.Find(divisionContainerID).GetComponent<CardContainerView>().Container;
    }

    /// <summary>
    /// False if any registered division shares this ID. That includes this division itself once
    /// Game.AddDivision has added it.
    /// </summary>
    public bool IsAvailable
    {
        get
        {
            foreach (Division division in Game.instance.divisions)
            {
                if (division.id == id)
                    return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Matches divisions in Game.coreGame by title. The exact same instance counts as not a
    /// duplicate, while a different division with an equal title counts as one.
    /// </summary>
    public bool IsDuplicateDivision
    {
        get
        {
            List<Division> divisions = new List<Division>(Game.coreGame.divisions);
            if (divisions.Contains(this))
            {
                Debug.Log("Core contains this: " + title);
                return false;
            }
            foreach (Division d in divisions)
            {
                if (this.title == d.title)
                {
                    Debug.Log("Core contains equal to this: " + title);
                    return true;
                }
            }
            Debug.Log("Did not find in core this: " + title);
            return false;
        }
    }

    public int Xenosathem
    {
        get
        {
            return xenosathem;
        }
        set
        {
            // Set locally first, then sent to all clients, which includes this one again.
            xenosathem = value;
            photonView.RPC("RPC_SetXenosathem", PhotonTargets.All, value);
        }
    }

    [PunRPC]
    void RPC_SetXenosathem(int xeno)
    {
        xenosathem = xeno;
    }

    public int DrawDebuff
    {
        get
        {
            return drawDebuff;
        }
        set
        {
            // The field is changed only by the RPC, which PhotonTargets.All also runs on this
            // client.
            photonView.RPC("RPC_SetDrawDebuff", PhotonTargets.All, value);
        }
    }

    [PunRPC]
    void RPC_SetDrawDebuff(int debuff)
    {
        drawDebuff = debuff;
    }

    /// <summary>
    /// Every client receives PUN's disconnect message. Only the division whose controller matches
    /// the player who left removes itself and destroys that controller. Only the master announces
    /// DIVISION_REMOVED, and only before game over.
    /// </summary>
    void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        if( controller == Xenoshyft.Player.PlayerFor(otherPlayer))
        {
            Debug.Log("Division.OnPhotonPlayerDisconnected: " + otherPlayer);
		    this.RemoveFromGame();
			this.controller.Destroy();
			if(Game.currentPhase != GamePhase.GAME_OVER && PhotonNetwork.isMasterClient)
			    NotificationCenter.NetAnnounce(Notification.DIVISION_REMOVED, null);
        }
    }
    
    /// <summary>
    /// Every client unregisters the division. Only the master empties the deck, trash and hand,
    /// removing each card from the game one at a time, and destroys the hand, lane and container
    /// network objects.
    /// </summary>
    public override void RemoveFromGame()
    {
        Game.RemoveDivision(this);
        if (PhotonNetwork.isMasterClient)
        {
            if (deck)
            {
                while (deck.Count > 0)
                {
                    Card card = deck.TopCard;
                    deck.RemoveCard(card);
                    card.RemoveFromGame();
                }
                while (deck.trash.Count > 0)
                {
                    Card card = deck.trash[0];
                    deck.trash.Remove(card);
                    card.RemoveFromGame();
                }
            }
            if (hand)
            {
                while (hand.Count > 0)
                {
                    Card card = hand.TopCard;
                    hand.RemoveCard(card);
                    card.RemoveFromGame();
                }
                PhotonNetwork.Destroy(hand.photonView);
            }
            if (lane)
            {
                PhotonNetwork.Destroy(lane.photonView);
            }
            if (divisionContainer)
            {
                PhotonNetwork.Destroy(divisionContainer.view.gameObject);
            }
            Debug.Log("Destroy " + this + " 's view");
        }
    }

    /// <summary>
    /// With isDivision set, the index selects a slot in activeAbilities, and out-of-range values
    /// return null. Otherwise the base card's lookup is used.
    /// </summary>
    public override Ability GetAbility(int index, bool isDivision)
    {
        if (!isDivision)
        {
            return base.GetAbility(index, isDivision);
        }
        if(index >= 0 && index < activeAbilities.Length)
            return activeAbilities[index];
        else
            return null;
    }
}
