/*
 * Keeps a buff on every card that shares this card's container or, when this card is in a lane
 * slot, on every card in its lane's Nortec slots. StartEffect applies the buff once the card is
 * revealed and CheckWeather passes. ContainerChangeHandler buffs cards that arrive afterwards,
 * unbuffs cards that leave, and clears all buffs and deployed when this card itself leaves. Awake
 * subscribes to every lane slot and hive lane, and OnDestroy unsubscribes.
 */
using UnityEngine;

public class ContinuousBuff : BuffAbility 
{
	bool deployed;
	public bool buffsSelf = true;

	void Awake() {
		
		var divisionLanes = GameObject.FindObjectsOfType<DivisionLane>();
		foreach (var dl in divisionLanes) {
			
			foreach (var ls in dl.nortecSlots) {
				ls.OnChange += ContainerChangeHandler;
			}
			
			dl.hiveLane.OnChange += ContainerChangeHandler;
		}
	}

	// The lanes hooked in Awake are released when this ability goes.
	override protected void OnDestroy() {
		base.OnDestroy();
		foreach (var dl in GameObject.FindObjectsOfType<DivisionLane>()) {
			foreach (var ls in dl.nortecSlots) {
				ls.OnChange -= ContainerChangeHandler;
			}
			dl.hiveLane.OnChange -= ContainerChangeHandler;
		}
	}

	protected override void Start() {
		base.Start();
		card.OnBeforeReveal += (ctx) => {
			StartEffect();
			return true;
		};
	}
	
	/// <summary>
	/// The buff is driven only by container events and reveal, so Resolve just warns.
	/// </summary>
	public override void Resolve(Card[] targets, int optionalParameter) {
		Debug.LogWarning(this + ": ContinuousBuffs should never resolve!");
	}

	protected virtual void ContainerChangeHandler(CardContainer container, Card c, ContainerOperation op)
	{
		if ( op == ContainerOperation.REMOVED ) {
			if ( c == card ) {
				deployed = false;
				ClearBuff();
			}
			else if ( buffedCards.Contains(c) ) {
				RemoveBuff(c);
			}
		}
		if ( op == ContainerOperation.ADDED ) {
			if ( c == card ) {
				if ( !card.revealed ) {
					// An unrevealed card waits for the OnBeforeReveal hook set in Start to call
					// StartEffect.
					return;
				}
				StartEffect();
			}
			else if ( deployed ) {
				// A card added to a lane slot is buffed only if it is in the same lane as this
				// card; otherwise it must be added to this card's own container.
				LaneSlot ls = container as LaneSlot;
				if ( ls ) {
					LaneSlot selfSlot = card.container as LaneSlot;
					if ( ls && selfSlot && ls.lane == selfSlot.lane) {
						Buff(c);
					}
				}
				else if ( card.container == container ) {
					Buff(c);
				}
			}
		}
	}

	protected virtual void StartEffect() {
		// deployed ensures that repeated reveal or add events apply the buff only once.
		if (deployed) {
			return;
		}
		if ( !CheckWeather() ) {
			return;
		}
		deployed = true;
		CardContainer container = card.container;
		LaneSlot ls = container as LaneSlot;
		if ( !ls ) {
			foreach (Card c in container) {
				if ( !buffsSelf && c == card ) {
					continue;
				}
				Buff(c);
			}
		}
		else {
			foreach (LaneSlot l in ls.lane.nortecSlots) {
				foreach (Card c in l) {
					if ( !buffsSelf && c == card ) {
						continue;
					}
					Buff(c);
				}
			}
		}
	}

}
