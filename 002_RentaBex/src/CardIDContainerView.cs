/*
 * Shows a CardIDContainer as one stacked deck model. The model is built on Awake, a HIVE back
 * material is chosen from the last card ID, and the stack height follows the card count. Assigning
 * Container moves the OnChange subscription, and additions or removals trigger UpdateView.
 */
using UnityEngine;

public class CardIDContainerView : MonoBehaviour {
	protected CardIDContainer container;
	protected Transform deckModelTransform;
	protected Material deckMaterial;
	/// <summary>
	/// Unlike CardContainerView, the prefab is held per instance and loaded in each Awake.
	/// </summary>
	protected Transform deckModelPrefab;
	protected const string deckModelPath = "DeckModel";

	protected virtual void Awake () {
		if (!deckModelPrefab) {
			deckModelPrefab = Resources.Load<Transform>(deckModelPath);
		}

		SetupDeckModel();
		SetupMaterial();
	}

	/// <summary>
	/// Creates the model only when it is absent, so repeated UpdateView calls reuse it.
	/// </summary>
	protected void SetupDeckModel () {
		if (!deckModelTransform) {
			deckModelTransform = Instantiate<Transform>(deckModelPrefab);
			deckModelTransform.parent = transform;
			deckModelTransform.localPosition = Vector3.zero;
			deckModelTransform.localRotation = Quaternion.Euler(0, 0, 180);
		}
	}

	/// <summary>
	/// The material is picked once, from the asset loaded for the last card ID. An empty container
	/// or missing model leaves it unset, so a later UpdateView can try again.
	/// </summary>
	protected void SetupMaterial () {
		if (!container) {
			return;
		}

		if (!deckModelTransform) {
			return;
		}

		if (deckMaterial) {
			return;
		}

		if (container.cards.Count <= 0) {
			return;
		}
		
		Card c = Resources.Load<Card>(Card.PathForID(container.cards[container.cards.Count - 1]));

		if (c && c.type == CardType.HIVE) {
			deckMaterial = CardView.GetEnemyBackMaterial(c);
			deckModelTransform.GetComponent<Renderer>().material = deckMaterial;
		}
	}

	/// <summary>
	/// Uses the same height rule as CardContainerView: 10 cards give a y scale of 10 at y 1.5.
	/// </summary>
	protected virtual void ScaleDeck () {
		if (!container) {
			return;
		}

		if (!deckModelTransform) {
			return;
		}

		float deckSize = container.cards.Count;
		deckModelTransform.gameObject.SetActive(container.cards.Count != 0);
		deckModelTransform.localScale = new Vector3(1, deckSize, 1);
		deckModelTransform.localPosition = new Vector3(0, deckSize / 10.0f + 0.5f, 0);
	}

	public void UpdateView () {
		SetupDeckModel();
		SetupMaterial();
		ScaleDeck();
	}

	public void ContainerChangeHandler (ContainerOperation op) {
		if (op == ContainerOperation.ADDED || op == ContainerOperation.REMOVED) {
			UpdateView();
		}
	}

	public CardIDContainer Container { 
		get {
			return container;
		}
		set {
			if (container) {
				container.OnChange -= ContainerChangeHandler;
			}
			
			container = value;
			container.OnChange += ContainerChangeHandler;
		}
	}
}
