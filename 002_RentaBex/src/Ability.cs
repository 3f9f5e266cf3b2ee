/*
 * Defines a card's ability: inspector settings for when it may be played and what it may target,
 * per-round and per-game use counters, and the current target list. Play copies the chosen targets
 * and passes control to the owning card. Resolve, which runs on each client that calls it, stores
 * the targets and bumps both counters. On the master client only, it then plays the effect through
 * the card, writes the debug log, trashes consumable items and sends the after-resolve chat
 * message, and finally clears the targets. CanBePlayed and CanTarget are the gates used before
 * that flow, and GetState/LoadState carry the two counters across serialization.
 */
using ExtensionMethods;
using UnityEngine;
using Xenoshyft;

using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Base Ability class.
/// </summary>
public class Ability : MonoBehaviour
{
	#region Serialized

	[TextArea(2, 5)]
	public string targettingText = null;
	/// <summary>
	/// The owning card; Play, Resolve, CanBePlayed, CanTarget and every log tag dereference it, so
	/// it must be assigned before any of them run.
	/// </summary>
	public Card                                     card;
	/// <summary>
	/// Zero or less means no per-round limit; Exhausted only checks a limit when it is positive,
	/// e.g. 1 blocks the ability after a single Resolve.
	/// </summary>
	public int                                      usesPerRound;
	/// <summary>
	/// Same rule as usesPerRound but counted over the whole game; a value of 2 exhausts the ability
	/// once usesThisGame reaches 2.
	/// </summary>
	public int                                      usesPerGame;
	/// <summary>
	/// Only read for NORTEC_TROOP cards in CanBePlayed: true requires the card to be in HAND, false
	/// requires it to be in a LANE.
	/// </summary>
	public bool                                     playedFromHand;
	/// <summary>
	/// CanBePlayed refuses while Game.Wave is below this; the default of 1 allows play from the
	/// first wave on.
	/// </summary>
	public int                                      playableWave    = 1;
	/// <summary>
	/// An empty list makes the ability unplayable, since CanBePlayed requires the current phase to
	/// be listed.
	/// </summary>
	public List<GamePhase>                          playablePhases  = new List<GamePhase>();
	public bool                                     targetMustBeRevealed;
	/// <summary>
	/// CanTarget accepts a card only if its type is listed here and its container type is listed in
	/// targetContainers; both must match.
	/// </summary>
	public List<CardType>                           targetTypes     = new List<CardType>();
	/// <summary>
	/// Defaults to LANE only, so cards in hands or other containers are rejected unless more types
	/// are added.
	/// </summary>
	public List<ContainerType>                      targetContainers = new List<ContainerType>( new ContainerType[] { ContainerType.LANE });

	public int                                      numTargets      = 1;
	/// <summary>
	/// When false, CanTarget rejects the ability's own card.
	/// </summary>
	public bool                                     canSelfTarget   = true;
	public bool										mandatory		= false;
	public bool                                     optionalResolution = false;
    public string                                   resolutionQuestion = null;
    public string[]                                 resolutionAnswers = null;
	public bool                                     numericResolution = false;

    public bool                                     allowSameTargets = false;
	/// <summary>
	/// Read in two places: CanBePlayed requires the current division to be the card's owner, and
	/// CanTarget restricts candidates to this card's lane.
	/// </summary>
	public bool                                     targetSameLane = false;
	public bool                                     targetContainer = false;
	public bool                                     optionalTargets = false;
	/// <summary>
	/// Optional; Awake initializes it and PlayEffect plays it, and when it is unset both steps do
	/// nothing.
	/// </summary>
	public AbilityEffect                            fx;

	#endregion

	/// <summary>
	/// Increased by Resolve and saved and restored through State; Exhausted compares it with
	/// usesPerRound.
	/// </summary>
	public int                                      usesThisRound;
	public int                                      usesThisGame;
	/// <summary>
	/// Can be null after Play or PrePlay with no targets, after Resolve, or after CancelTargeting;
	/// StartAbility turns null back into an empty list.
	/// </summary>
	public List<Card>                               targets     = new List<Card>();
	/// <summary>
	/// Only replaced by the two-list PlayEffect overload and passed to fx along with the targets.
	/// </summary>
	public List<Card>                               highlights = new List<Card>();

	#region Serialization

	/* LOGIC FOR SERIALIZATION AND DESERIALIZATION
	   MODIFY THIS SECTION WHENEVER A CHANGE IS MADE
       DON'T FORGET
	*/
	[System.Serializable]
	public class State : System.IEquatable<State>
	{
		/// <summary>
		/// Snapshot of the two use counters; targets and inspector settings are not part of it.
		/// </summary>
		public int usesThisRound;
		public int usesThisGame;

		public bool Equals(State other)
		{
			// A null comparison is never equal, so Equals can be called without a prior null
			// check.
			if (other == null)
			{
				return false;
			}

			return usesThisGame == other.usesThisGame
				   && usesThisRound == other.usesThisRound;
        }
	}

	/// <summary>
	/// Restores only the counters, which is enough for Exhausted to give the same answer after
	/// loading; a null State throws.
	/// </summary>
	public virtual void LoadState(State s)
	{
		this.usesThisGame = s.usesThisGame;
		this.usesThisRound = s.usesThisRound;
	}

	public virtual State GetState()
	{
		State s = new State();
		s.usesThisGame = this.usesThisGame;
		s.usesThisRound = this.usesThisRound;
		return s;
	}

	#endregion

	/// <summary>
	/// Unity calls Awake once when the object is created, so fx is initialized before any
	/// PlayEffect can reach it.
	/// </summary>
	private void Awake()
	{
		if(fx)
		{
			fx.Initialize();
		}
	}

	/// <summary>
	/// Plays the ability.
	/// </summary>
	/// <param name="targets">Targets.</param>
	public void Play(Card[] targets = null, int optionalParameter = 0)
	{
		// The array is copied into a new list, so later changes to the caller's array do not alter
		// the stored targets; null clears them instead.
		if (targets != null)
		{
			this.targets = new List<Card>(targets);
		}
		else
		{
			this.targets = null;
		}
		// The ability itself does no resolving here; the card receives the ability and the
		// optional parameter.
		this.card.PlayAbility(this, optionalParameter);
	}

	public void PlayEffect()
	{
		if(fx)
		{
			fx.Play(targets, card, highlights);
		}
	}
	
	/// <summary>
	/// Swaps in the given targets only for the duration of PlayEffect and then restores the
	/// previous list; highlights keeps the passed list afterwards.
	/// </summary>
	public void PlayEffect(List<Card> targets, List<Card> highlights)
	{
		List<Card> oldTargets = this.targets;		
		this.targets = targets;
		this.highlights = highlights;
		PlayEffect();		
		this.targets = oldTargets;
	}
	


	/// <summary>
	/// Called for the initial play of an ability.
	/// Keeps a copy of the initial targets.
	/// </summary>
	/// <param name="targets">Targets.</param>
	public virtual void PrePlay(Card[] targets = null)
	{
		// Stores targets the same way as Play but does not notify the card.
		if (targets != null)
		{
			this.targets = new List<Card>(targets);
		}
		else
		{
			this.targets = null;
		}
	}
	
	/// <summary>
	/// Cancels targeting.
	/// </summary>
	public virtual void CancelTargeting()
	{
		targets = null;
	}

	/// <summary>
	/// Resolves the ability.
	/// </summary>
	/// <param name="targets">Targets.</param>
	public virtual void Resolve(Card[] targets, int optionalParameter)
	{
        // The two-argument form resolves with no highlights.
        Resolve(targets, optionalParameter, null );
    }

	public virtual void Resolve(Card[] targets, int optionalParameter, Card[] highlights)
	{
		if (targets != null)
		{
			this.targets = new List<Card>(targets);
		}
		else
		{
			this.targets = null;
		}
		// The counters increase before the master-client check, so every client running Resolve
		// keeps the same use counts and Exhausted agrees across them.
		++usesThisRound;
		++usesThisGame;

		Debug.Log("Ability resolving: " + name, this);

		// Effects, logging and trashing happen only on the master client; other clients only
		// update counters and targets.
		if (PhotonNetwork.isMasterClient)
		{
			card.PlayAbilityEffect(this, highlights);

			// Hive cards are left out of the debug log; only the first target is named, e.g.
			// "Owner played X's ability on Y."
			if(card.type != CardType.HIVE)
            {
				string abilityLog = card.Owner ? card.Owner.title : "(no owner)";
				abilityLog += " played " + card.title + "'s ability";

				if (targets != null && targets.Length > 0) abilityLog += " on " + targets[0].title + ".";

				Debug.Log(abilityLog);
			}

			if (card.type == CardType.ITEM)
			{
				var item = card as ItemCard;

				// An item that is neither equipment nor deployable is trashed once its ability has
				// resolved; equipment and deployables stay in play.
				if (!item.IsEquipment && !item.isDeployable)
				{
					card.Trash();
				}
			}

			// Uses the incoming array, not the field, so overrides that log can still see the
			// targets before the field is cleared below.
			LogAbilityAfterResolve(targets, optionalParameter);
		}
		// Clearing here leaves targets null after every resolution, which StartAbility relies on
		// to rebuild an empty list.
		this.targets = null;
	}

	/// <summary>
	/// Determines whether this instance can be played.
	/// </summary>
	/// <value><c>true</c> if this instance can be played; otherwise, <c>false</c>.</value>
	public virtual bool CanBePlayed
	{
		get
		{
			// Each check returns false on its first failure; the order only matters for cost,
			// since the result is the same either way.
			if(Player.Ready)
			{
				return false;
			}
			// While some other ability is mid-targeting, nothing else can be played; this ability
			// itself stays playable.
			if (GameController.targetingAbility != null && GameController.targetingAbility != this)
			{
				return false;
			}
			if (this.card.type == CardType.HIVE)
			{
				return false;
			}
			// The owner must be the active division, but solo play skips this check entirely.
			if (!this.card.Owner || this.card.Owner != Division.activeDivision)
			{
                if (!Game.soloPlay)
                {
                    return false;
                }
			}
            if (Game.Wave < playableWave)
            {
                return false;
            }
			if (!playablePhases.Contains (Game.currentPhase))
			{
				return false;
			}
			if (Exhausted)
			{
				return false;
			}
			// During combat, abilities can be played only at combat start, on a reveal (before its
			// effects resolve), during reactions or at combat end.
			if (Game.currentPhase == GamePhase.COMBAT && (Game.combatPhase != CombatPhase.COMBAT_END && Game.combatPhase != CombatPhase.REACTION && Game.combatPhase != CombatPhase.COMBAT_START && Game.combatPhase != CombatPhase.REVEAL))
			{
				return false;
			}
			// This compares the current division with card.owner, the lowercase member, unlike the
			// Owner check above.
			if (targetSameLane && Game.instance.CurrentDivision != card.owner)
			{
				return false;
			}
			// Without a container the card is not in play anywhere, and the container-type checks
			// below would fail on it.
			if (!card.container)
			{
				return false;
			}

			// check valid play type
			if (card.type == CardType.NORTEC_TROOP || card.type == CardType.ITEM)
			{
				if (card.type == CardType.NORTEC_TROOP)
				{
					if (playedFromHand && card.container.type == ContainerType.HAND)
					{
						return true;
					}
					else if (!playedFromHand && card.container.type == ContainerType.LANE)
					{
						return true;
					}
				}
				if (card.type == CardType.ITEM)
				{
					var item = card as ItemCard;
					if (item.IsEquipment)
					{
						if (item.container.type == ContainerType.LANE)
						{
							return true;
						}
					}
					else
					{
						if (item.container.type == ContainerType.HAND)
						{
							return true;
						}
					}
				}
				return false;
			}
			return true;
		}
	}
	
	/// <summary>
	/// Gets a value indicating whether this <see cref="Ability"/> is exhausted.
	/// </summary>
	/// <value><c>true</c> if exhausted; otherwise, <c>false</c>.</value>
	public virtual bool Exhausted
	{
		get
		{
			// Example: with usesPerRound 0 and usesPerGame 3, the round limit is ignored and the
			// ability is exhausted once usesThisGame reaches 3.
			if ((usesPerRound > 0 && usesThisRound >= usesPerRound) ||
			    (usesPerGame > 0 &&  usesThisGame >= usesPerGame))
			{
				return true;
			}
			return false;
		}
	}
	
	/// <summary>
	/// Determines whether this ability can target the given card.
	/// </summary>
	/// <returns><c>true</c> if this instance can target the given card; otherwise, <c>false</c>.</returns>
	/// <param name="card">Card.</param>
	public virtual bool CanTarget(Card card)
	{
		// note: in case the target can only be revealed cards
		if (this.targetMustBeRevealed && !card.revealed)
		{
			return false;
		}

		// Also required because the final check reads card.container.type.
		if (!card.container)
		{
			return false;
		}

		// A revealed shrouded card is untargetable, but an unrevealed shrouded card passes this
		// check.
		if (card.revealed && card.shroud)
		{
			return false;
		}

		if (canSelfTarget == false && card == this.card)
		{
			return false;
		}
		
		if (this.targetSameLane)
		{
			// Uses this ability's card's slot, falling back to the previous container so that a
			// card that has just left its slot still has a lane to compare.
			LaneSlot slot = this.card.container as LaneSlot;
			if (!slot)
			{
				slot = this.card.previousContainer as LaneSlot;
			}
			if (!slot)
			{
				return false;
			}
			// When HIVE is a target type, every candidate must be in a HiveContainer belonging to
			// this card's lane.
			if (targetTypes.Contains(CardType.HIVE))
			{
				HiveContainer hive = card.container as HiveContainer;
				if (!hive)
				{
					return false;
				}
				if (hive.lane != slot.lane)
				{
					return false;
				}
			}
			// When NORTEC_TROOP is a target type, every candidate must be in a LaneSlot of the
			// same lane.
			if (this.targetTypes.Contains(CardType.NORTEC_TROOP))
			{
				LaneSlot targetSlot = card.container as LaneSlot;
				if (targetSlot == null)
				{
					return false;
				}
				if (slot.lane != targetSlot.lane)
				{
					return false;
				}
			}
		}

		// All earlier checks only reject; acceptance requires both the card type and its container
		// type to be listed.
		if (targetTypes.Contains(card.type))
		{
			return targetContainers.Contains(card.container.type);
		}
		return false;
	}
	
	/// <summary>
	/// Gets the index on the card.
	/// </summary>
	/// <value>The index.</value>
	public int Index
	{
		get
		{
			// Returns -1 when the ability is not in the card's triggeredAbilities list.
			return card.triggeredAbilities.IndexOf (this);
		}
	}

	public void GetAbilityIndex(out int index, out bool divisionAbility)
	{
		// If the ability is not in triggeredAbilities and the card is a Division, the index comes
		// from the division's own list, and divisionAbility tells the caller which list the index
		// refers to. For a non-division card the index can stay -1 with divisionAbility false.
		index = card.triggeredAbilities.IndexOf(this);
		
		
		if(index < 0 && card.type == CardType.DIVISION)
		{
			Division division = card as Division;
			index = division.IndexOfAbility(this);
			
			divisionAbility = true;
		}
		else
		{
			divisionAbility = false;
		}
	}
	
	/// <summary>
	/// If this ability hs a numerical outcome that cannot be resolved automatically, returns a number to be resolved by the player.
	/// </summary>
	public virtual int UpdateNumericResolution(int value)
	{
		// The base version passes the value through unchanged.
		return value;
	}
	
	/// <summary>
	/// Occurs when the ability starts resolving.
	/// Called for both the play action, so it can enable further input for the activation, and for the resolve stage, so it can prepare for activation.
	/// </summary>
	public virtual void StartAbility()
	{
		// Guarantees a non-null, empty list, since Resolve and CancelTargeting may have set
		// targets to null.
		if(targets == null){
			targets = new List<Card>();
		}
		targets.Clear();
	}
	
	/// <summary>
	/// Targets a non-card container. Returns true if target is valid = contained
	/// </summary>
	public virtual bool TargetContainer(CardContainer container)
	{
		// The base ability accepts no container targets, so it always reports them as invalid.
		return false;
	}

	/// <summary>
	/// Joins the target names with ", ". The first entry is used as-is, and later null or destroyed
	/// entries are skipped, so [A, null, B] gives "A, B".
	/// </summary>
	protected static string TargetsToString(IList<Card> targets, bool full = true, bool prevContainer = false)
	{
		if (targets == null || targets.Count == 0)
		{
			return string.Empty;
		}

		int i = 0;

		string targetsString = targets[i].LogFullName(full, prevContainer);

		for (i = 1; i < targets.Count; ++i)
		{
			if(targets[i])
			{
				targetsString += ", " + targets[i].LogFullName(full, prevContainer);
			}
		}

		return targetsString;
	}

	/// <summary>
	/// Same joining rule as TargetsToString, but it writes each target's current or previous
	/// container instead of its name.
	/// </summary>
	protected static string TargetsContainerToString(IList<Card> targets, bool previous = false)
	{
		if (targets == null || targets.Count == 0)
		{
			return string.Empty;
		}

		int i = 0;

		string targetsString = targets[i].LogContainer(previous);

		for (i = 1; i < targets.Count; ++i)
		{
			if (targets[i])
			{
				targetsString += ", " + targets[i].LogContainer(previous);
			}
		}

		return targetsString;
	}

	/// <summary>
	/// Each tag is replaced only if it occurs, with card tags handled before target tags.
	/// [/C_COLOR] is only replaced when [C_COLOR] is present, and the tag names do not overlap, so
	/// [C] does not disturb [C_FULL].
	/// </summary>
	protected virtual string LogAbilityText(string pattern, IList<Card> targets, int optionalParameter)
	{
		string text = pattern;

		if (text.Contains("[C]"))
		{
			text = text.Replace("[C]", card.LogFullName(false));
		}
		if (text.Contains("[C_FULL]"))
		{
			text = text.Replace("[C_FULL]", card.LogFullName());
		}
		if (text.Contains("[C_FULLPREV]"))
		{
			text = text.Replace("[C_FULLPREV]", card.LogFullName(true, true));
		}
		if (text.Contains("[C_COLOR]"))
		{
			text = text.Replace("[C_COLOR]", "<color=" + card.LogColor.ToHex() + ">").Replace("[/C_COLOR]", "</color>");
		}
		if (text.Contains("[C_CONT]"))
		{
			text = text.Replace("[C_CONT]", card.LogContainer(false));
		}
		if (text.Contains("[C_PREVCONT]"))
		{
			text = text.Replace("[C_PREVCONT]", card.LogContainer(true));
		}
		if (text.Contains("[T]"))
		{
			text = text.Replace("[T]", TargetsToString(targets, false));
		}
		if (text.Contains("[T_FULL]"))
		{			
			text = text.Replace("[T_FULL]", TargetsToString(targets));
		}
		if (text.Contains("[T_FULLPREV]"))
		{			
			text = text.Replace("[T_FULLPREV]", TargetsToString(targets, true, true));
		}
		if (text.Contains("[T_CONT]"))
		{
			text = text.Replace("[T_CONT]", TargetsContainerToString(targets, false));
		}
		if (text.Contains("[T_PREVCONT]"))
		{
			text = text.Replace("[T_PREVCONT]", TargetsContainerToString(targets, true));
		}

		return text;
	}

	/// <summary>
	/// An empty pattern or an empty result sends nothing; otherwise the text is posted as a system
	/// chat message.
	/// </summary>
	protected void Log(string pattern, IList<Card> targets = null, int optionalParameter = 0)
	{
		if (string.IsNullOrEmpty(pattern))
		{
			return;
		}

		var message = LogAbilityText(pattern, targets, optionalParameter);

		if (!string.IsNullOrEmpty(message))
		{
			Chat.SystemMsg(message);
		}
	}

	#region Log config
	private const string LogTooltip = "Avaliable tags:\n" +
		"[C] - card name\n" +
		"[C_FULL] - card name and container position\n" +
		"[C_FULLPREV] - card name and previous container position\n" +
		"[C_COLOR] - card color (open/close)\n" +
		"[C_CONT] - current container\n" +
		"[C_PREVCONT] - previous container\n" +
		"[T] - targets name\n" +
		"[T_FULL] - targets name and position\n" +
		"[T_FULLPREV] - targets name and previous position";

	/// <summary>
	/// The before-resolve pattern is only sent through LogAbilityBeforeResolve, which Resolve does
	/// not call here.
	/// </summary>
	[Header("Log config")]

	[Tooltip("Avaliable tags:\n" +
		"[C] - card name\n" +
		"[C_FULL] - card name and container position\n" +
		"[C_FULLPREV] - card name and previous container position\n" +
		"[C_COLOR] - card color (open/close)\n" +
		"[C_CONT] - current container\n" +
		"[C_PREVCONT] - previous container\n" +
		"[T] - targets name\n" +
		"[T_FULL] - targets name and position\n" +
		"[T_FULLPREV] - targets name and previous position")]
	public string LogPatternBeforeResolve = "[C_FULL]'s ability played on [T_FULL]";

	/// <summary>
	/// Because this pattern is empty by default, Log returns early and Resolve posts nothing to
	/// chat unless a pattern is set.
	/// </summary>
	[Tooltip("Avaliable tags:\n" +
		"[C] - card name\n" +
		"[C_FULL] - card name and container position\n" +
		"[C_FULLPREV] - card name and previous container position\n" +
		"[C_COLOR] - card color (open/close)\n" +
		"[C_CONT] - current container\n" +
		"[C_PREVCONT] - previous container\n" +
		"[T] - targets name\n" +
		"[T_FULL] - targets name and position\n" +
		"[T_FULLPREV] - targets name and previous position")]
	public string LogPatternAfterResolve = string.Empty;
	#endregion

	public virtual void LogAbilityBeforeResolve(IList<Card> targets = null, int optionalParameter = 0)
	{
		Log(LogPatternBeforeResolve, targets, optionalParameter);
	}

	public virtual void LogAbilityAfterResolve(IList<Card> targets = null, int optionalParameter = 0)
	{
		Log(LogPatternAfterResolve, targets, optionalParameter);
	}
}
