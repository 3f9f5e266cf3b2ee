/*
 * Swaps a card with its alternate by watching container changes. When the card is added to a lane,
 * it switches to the alternate. When the alternate is added to a deck or hand, or trashed from a
 * deck, it switches back and the alternate is resurrected. Awake hooks every container whose type
 * is not NONE, DIVISION, LIMBO or HEROIC, and Resolve does nothing.
 */
using UnityEngine;
using System;

public class ChangeCard : TriggeredAbility
{
	public string pathSufix;
	
	void Awake() {
		
		var containers = GameObject.FindObjectsOfType<CardContainer>();
		foreach (var c in containers) {
			if (c.type == ContainerType.NONE || c.type == ContainerType.DIVISION || c.type == ContainerType.LIMBO || c.type == ContainerType.HEROIC) {
				continue;
			}
			
			c.OnChange += ContainerChangeHandler;
		}
	}

	protected override void Start() {
		base.Start();
		
		if (card.alternateCard == null) {
			Debug.LogError ("Card does not have and alternative card");
		}
	}
	
	protected virtual void ContainerChangeHandler(CardContainer container, Card c, ContainerOperation op)
	{
		if ( c == card && container.type == ContainerType.LANE && op == ContainerOperation.ADDED ) {
			HandContainer hand = card.previousContainer as HandContainer;
			SwapCards();
			// The undo stack is pointed at the alternate in solo play, or when the card came from
			// the local player's hand.
			if ( Game.soloPlay || (hand && hand.owner.controller.IsMe) ) {
				GameController.instance.ReplaceUndoStack(card, card.alternateCard);
			}
		}
		if ( c == card.alternateCard ) {
			if (container.type == ContainerType.DECK) {
				if (op == ContainerOperation.ADDED || op == ContainerOperation.TRASHED) {
					SwapCards(true);
				}
			}
			if ( container.type == ContainerType.HAND && op == ContainerOperation.ADDED) {
				SwapCards(true);
			}
		}
	}
	
	private void SwapCards(bool swapBack = false)
	{
		// Any exception during a swap is logged and not rethrown.
		try {

			if ( !swapBack ) {
				card.AlternateCard();
			} else {
				card.alternateCard.AlternateCard();
				card.alternateCard.Ressurect(true);
			}

		} catch (Exception e) {
			Debug.LogException(e);
		}
	}

	public override void Resolve(Card[] targets, int optionalParameter)
	{
	}
}
