/*
 * Keeps a 3D view in step with a CardContainer. Assigning Container unsubscribes from the old
 * container, builds or destroys the stacked deck and trash models, registers this view on the
 * container, subscribes to its changes and positions every card. Removed cards are re-enabled and
 * the stacks rescaled, while other changes send the card's view toward this container.
 * CardViewArrived then hides the cards that should not show and rescales. The deck-model prefab is
 * loaded once and shared by every instance through a static field.
 */
using UnityEngine;
using System.Collections.Generic;

public class CardContainerView : MonoBehaviour {
	public BrowsingMode browsingMode;
	public Transform trashTransform;

	public bool interactable = true;

	protected CardContainer container;

	protected Transform deckModelTransform;
	protected Transform trashModelTransform;
	private static Transform deckModelPrefab;
	protected const string deckModelPath = "DeckModel";

	/// <summary>
	/// Becomes true on the first SetMaterials call that finds a top card, and the material is never
	/// reapplied after that.
	/// </summary>
	private bool materialSet;

	protected virtual void Awake () {
		if (!deckModelPrefab) {
			deckModelPrefab = Resources.Load<Transform>(deckModelPath);
		}
	}

	/// <summary>
	/// On removal, in a face-up container the new top card is shown again and takes this view's
	/// interactable flag. Added and trashed cards start moving here, passing whether the game is in
	/// PRE_GAME; trashed cards stay interactable whatever the flag is.
	/// </summary>
	virtual protected void ContainerChangeHandler (CardContainer container, Card card, ContainerOperation op) {
		if (op == ContainerOperation.REMOVED) {
			card.view.Enabled = true;

			if (TopCard && faceUp) {
				TopCard.Enabled = true;
				TopCard.interactable = interactable;
			}

			ScaleDeck();
		}
		else {
			card.view.interactable = interactable;
			card.view.MoveToContainer(Game.currentPhase == GamePhase.PRE_GAME);

			if (op == ContainerOperation.TRASHED) {
				card.view.interactable = true;
			}
		}
	}

	virtual public void CardViewArrived (CardView c) {
		// Heroic containers skip hiding, resurrection and rescaling entirely.
		if (container.type == ContainerType.HEROIC) {
			return;
		}

		if (faceUp) {
			// Face up, only the last card stays enabled: with 3 cards, indices 0 and 1 are hidden
			// and 2 is shown.
			for (int i = 0; i < cards.Count; i++) {
				cards[i].view.Enabled = i == cards.Count - 1;
			}
		}
		else if (!c.IsInTrash) {
			c.Enabled = false;
		}
		else if (trash.Count > 1) {
			trash[trash.Count - 2].view.Enabled = false;
		}

		if (container.type == ContainerType.DECK || container.type == ContainerType.DEFAULT) {
			c.Card.Ressurect(true);
		}

		ScaleDeck();
	}

	virtual public void ArrangeCards () {
		foreach (Card c in cards) {
			c.view.MoveToContainer(Game.currentPhase == GamePhase.PRE_GAME);
		}

		foreach (Card c in trash) {
			c.view.MoveToContainer(Game.currentPhase == GamePhase.PRE_GAME);
		}

		ScaleDeck();
	}

	/// <summary>
	/// Each model's height scale equals its card count, and it is raised by count/10 + 0.5. For
	/// example, 20 cards give a y scale of 20 at y 2.5, and 0 cards hide the model.
	/// </summary>
	protected virtual void ScaleDeck () {
		SetMaterials();
		
		if (deckModelTransform) {
			float deckSize = cards.Count;
			deckModelTransform.gameObject.SetActive(cards.Count != 0);
			deckModelTransform.localScale = new Vector3(1, deckSize, 1);
			deckModelTransform.localPosition = new Vector3(0, deckSize / 10.0f + 0.5f, 0);
		}

		if (trashModelTransform) {
			float trashSize = trash.Count;
			trashModelTransform.gameObject.SetActive(trash.Count != 0);
			trashModelTransform.localScale = new Vector3(1, trashSize, 1);
			trashModelTransform.localPosition = new Vector3(0, trashSize / 10.0f + 0.5f, 0);
		}
	}

	/// <summary>
	/// Searches the main list first, then the trash; a card in neither logs an error and gets the
	/// origin.
	/// </summary>
	public Vector3 PointForCard (Card c) {
		int slot = container.IndexOf(c);
		if (slot == -1) {
			slot = container.TrashIndexOf(c);
			if (slot == -1) {
				Debug.LogError("ERROR: Slot -1 returned from container.IndexOf!!!");
				return Vector3.zero;
			}
			else {
				return PointForSlot(slot, true);
			}
		}
		else {
			return PointForSlot(slot);
		}
	}

	virtual public Vector3 ScaleForCard (Card c) {
		return Vector3.one;
	}

	/// <summary>
	/// Slots rise 0.2 apart from 1.5, so slot 3 sits at y 2.1. Trash slots need trashTransform and
	/// are offset by its local position.
	/// </summary>
	virtual protected Vector3 PointForSlot (int slot, bool inTrash = false) {
		if (inTrash) {
			return new Vector3(0, slot * 0.2f + 1.5f, 0) + trashTransform.localPosition;
		}
		else {
			return new Vector3(0, slot * 0.2f + 1.5f, 0);
		}
	}

	public bool CanTakeCard (CardView c) {
		if (!interactable) {
			return false;
		}

		return Container.CanTakeCard(c.Card);
	}

	/// <summary>
	/// The setter is ordered so that the old container stops notifying first, and the models exist
	/// before ArrangeCards rescales them. Assigning null destroys the models.
	/// </summary>
	virtual public CardContainer Container {
		get { 
			return container; 
		}

		set {
			if (container) {
				container.OnChange -= ContainerChangeHandler;
			}

			container = value;

			SetupDeckModel();

			if (container) {
				container.view = this;
				container.OnChange += ContainerChangeHandler;
				ArrangeCards();
			}
		}
	}

	/// <summary>
	/// Only DECK keeps an existing model, so a DEFAULT container has its model destroyed and
	/// rebuilt. The trash model is made only together with a new deck model, and only when
	/// trashTransform is set.
	/// </summary>
	protected virtual void SetupDeckModel () {
		//make sure it's destroyed if there is a deck model, and the container is not a deck
		if (!container) {
			if (deckModelTransform) {
				GameObject.Destroy(deckModelTransform.gameObject);
				deckModelTransform = null;
			}

			if (trashModelTransform) {
				GameObject.Destroy(trashModelTransform.gameObject);
				trashModelTransform = null;
			}

			return;
		}

		if (deckModelTransform && container.type != ContainerType.DECK) {
			GameObject.Destroy(deckModelTransform.gameObject);
			deckModelTransform = null;
		}

		if (trashModelTransform && container.type != ContainerType.DECK) {
			GameObject.Destroy(trashModelTransform.gameObject);
			trashModelTransform = null;
		}

		//make sure it's created if container is a deck
		if (container.type == ContainerType.DECK || container.type == ContainerType.DEFAULT) {
			if (!deckModelTransform) {
				deckModelTransform = Instantiate<Transform>(deckModelPrefab, transform.position, transform.rotation);
				deckModelTransform.parent = transform;
				deckModelTransform.localRotation = Quaternion.Euler(0, 0, 180);

				if (trashTransform) {
					trashModelTransform = Instantiate<Transform>(deckModelPrefab, trashTransform.position, trashTransform.rotation);
					trashModelTransform.parent = trashTransform;
					trashModelTransform.localRotation = Quaternion.Euler(0, 0, 180);
				}
			}
		}
	}

	private void SetMaterials () {
		if (materialSet) {
			return;
		}

		if (!TopCard) {
			return;
		}

		// HIVE top cards give both models the enemy back material; other types keep the prefab
		// material.
		if (deckModelTransform || trashModelTransform) {
			if (TopCard.Card.type == CardType.HIVE) {
				Material mat = CardView.GetEnemyBackMaterial(TopCard.Card);

				if (deckModelTransform) {
					deckModelTransform.GetComponent<Renderer>().material = mat;
				}

				if (trashModelTransform) {
					trashModelTransform.GetComponent<Renderer>().material = mat;
				}
			}
		}

		materialSet = true;
	}

	/// <summary>
	/// These accessors read through container and so need one to be assigned.
	/// </summary>
	protected bool faceUp {
		get { 
			return container.faceUp;
		}
	}

	protected CardView TopCard {
		get { 
			if (container.TopCard) {
				return container.TopCard.view; 
			}

			return null;
		}
	}

	protected List<Card> cards {
		get {
			return container.cards;
		}
	}

	protected List<Card> trash {
		get {
			return container.trash;
		}
	}
}
