/*
 * Shows a browsable card library. On enable it loads the cards of every expansion, then narrows
 * them through a drill-down of category buttons (expansion, enemy or nortec side, wave, troop or
 * item, trait), with breadcrumb buttons to step back up. Each selection change runs Refresh, which
 * filters the cards first and then rebuilds the breadcrumbs and category buttons, so the buttons
 * offered depend on the filtered list. One card clone at a time is shown under cardPosition; Prev
 * and Next step through the filtered list and wrap around, and a double click or the zoom buttons
 * show the current card in full zoom.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TorsaNix.Foundation;
using Xenoshyft;

public class CardLibraryMenu : Menu
{
	/// <summary>
	/// Which side the library is narrowed to; NONE means the side level has not been chosen yet.
	/// </summary>
	public enum NortecOrEnemy : int
	{
		NONE,
		NORTEC,
		ENEMY
	}

	/// <summary>
	/// Under the nortec side, whether troops or items are shown; NONE means not yet chosen.
	/// </summary>
	public enum ItemOrTroop : int
	{
		NONE,
		ITEM,
		TROOP
	}
	
	public Button categoryTemplate;
	Transform categoryParent;

	public Button breadcrumbTemplate;
	Transform breadcrumbParent;

	public Text indexText;
	public Transform cardPosition;

	public Image zoomOverlay;

	List<Expansion> expansions;
	/// <summary>
	/// Loaded card prefabs, sorted; filled in OnEnable and cleared in OnDisable.
	/// </summary>
	List<Card> allCards = new List<Card>();
	/// <summary>
	/// The subset of allCards that passes MeetsCriteria, rebuilt by ListCards; currentIndex indexes
	/// into this list.
	/// </summary>
	List<Card> cardsToShow = new List<Card>();

	/// <summary>
	/// A clone of a prefab from cardsToShow, not the prefab itself, so ListCards matches it back to
	/// the list by id.
	/// </summary>
	Card currentCard;
	CardView currentView;
	int currentIndex;

	Expansion selectedExpansion;
	NortecOrEnemy selectedNoertecOrEnemy;
	/// <summary>
	/// Wave filter from 1 to 3, built as button index plus one; null means no wave filter applies.
	/// </summary>
	int? selectedWave;
	string[] WaveNames = { "WAVE 1", "WAVE 2", "WAVE 3" };

	ItemOrTroop selectedItemOrTroop;
	/// <summary>
	/// Trait buttons offered, in this order, once items are chosen.
	/// </summary>
	ItemTrait[] Traits = new ItemTrait[] { ItemTrait.ARMOR, ItemTrait.EQUIPMENT, ItemTrait.INSTANT, ItemTrait.MEDICAL, ItemTrait.TECHNOLOGY, ItemTrait.WEAPON };
	ItemTrait selectedTrait = ItemTrait.NONE;

	/// <summary>
	/// Clears every filter level and returns the browser to the expansion list; currentCard is kept
	/// so ListCards can try to stay on the same card.
	/// </summary>
	private void ResetSelection()
	{
		selectedExpansion = null;
		selectedNoertecOrEnemy = NortecOrEnemy.NONE;
		selectedWave = null;
		selectedItemOrTroop = ItemOrTroop.NONE;
		selectedTrait = ItemTrait.NONE;
	}

	protected override void Awake()
	{
		base.Awake();
		// Both templates stay in the hierarchy as child 0 of their parents. The category template
		// is hidden, while the breadcrumb template becomes the permanent root crumb that clears
		// every filter.
		categoryParent = categoryTemplate.transform.parent;
		categoryTemplate.gameObject.SetActive(false);
		breadcrumbParent = breadcrumbTemplate.transform.parent;
		breadcrumbTemplate.GetComponentInChildren<Text>().text = "CARDS>";
		breadcrumbTemplate.onClick.AddListener(() =>
		{
			ResetSelection();
			Refresh();
		});
	}

	/// <summary>
	/// Detects double clicks. The card under the pointer is recorded on press, and on release a
	/// zoom opens only if the previous release was under 0.3 seconds ago, no card is zoomed, and
	/// the pressed card is the one on display.
	/// </summary>
	protected override void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			Ray r = MenuController.instance.menuCam.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;

			if (Physics.Raycast(r, out hit, 500, (int)cardLayerMask))
			{
				clickedCard = hit.transform.GetComponent<CardView>();
			}
			else
			{
				clickedCard = null;
			}
		}
		if (Input.GetMouseButtonUp(0))
		{
			if (Time.realtimeSinceStartup - lastClickTime < doubleClickTime && clickedCard && !zoomedCard && clickedCard == currentView)
			{
				Zoom();
			}
			// Every release updates the timestamp, so two releases 0.2 s apart form a double
			// click, while releases 0.4 s apart do not.
			lastClickTime = Time.realtimeSinceStartup;
		}

		base.Update();
	}

	float lastClickTime;
	const float doubleClickTime = 0.3f;
	CardView clickedCard;
	CardView zoomedCard;
	public LayerMask cardLayerMask;
	/// <summary>
	/// Hands the current view to FullZoom and disables the component it returns, shows the overlay,
	/// then hides the in-place view; CloseZoom reverses these steps.
	/// </summary>
	public void Zoom()
	{
		zoomedCard = currentView;
		zoomedCard.FullZoom(true).enabled = false;
		zoomOverlay.gameObject.SetActive(true);

		currentView.gameObject.SetActive(false);
	}

	public void CloseZoom()
	{
		if (zoomedCard)
		{
			zoomedCard.FullZoomOut(true);
			zoomedCard = null;
		}
		zoomOverlay.gameObject.SetActive(false);

		currentView.gameObject.SetActive(true);
	}

	/// <summary>
	/// Clones the hidden template, activates it under the same parent, and wires the label and
	/// click action; clones sit after child 0, which is where ListCategories removes them.
	/// </summary>
	private void AddCategory(string name, UnityEngine.Events.UnityAction action)
	{
		GameObject g = Instantiate(categoryTemplate.gameObject);
		g.SetActive(true);
		g.transform.SetParent(categoryParent, false);
		g.GetComponentInChildren<Text>().text = name;
		g.GetComponent<Button>().onClick.AddListener(action);
	}

	private void AddCrumb(string name, UnityEngine.Events.UnityAction action)
	{
		GameObject g = Instantiate(breadcrumbTemplate.gameObject);
		g.SetActive(true);
		g.transform.SetParent(breadcrumbParent, false);
		Text t = g.GetComponentInChildren<Text>();
		
		// The trailing '>' makes the crumbs read as a path.
		t.text = name + ">";
		g.GetComponent<Button>().onClick.AddListener(action);
	}

	void Refresh()
	{
		// ListCards must run first, because ListCategories searches cardsToShow to decide which
		// side and type buttons to offer.
		ListCards();
		UpdateBreadcrumbs();
		ListCategories();
	}

	void UpdateIndexText()
	{
		// Shows a 1-based position: index 2 of 7 cards reads "3/7 ", and an empty list reads "0/0
		// ".
		indexText.text = string.Format("{0}/{1} ", cardsToShow.Count > 0 ? currentIndex + 1 : 0, cardsToShow.Count);
	}

	/// <summary>
	/// Adds one crumb per chosen level and stops at the first unset one; each crumb's action clears
	/// the levels below it. The enemy path stops after the side crumb, so a chosen wave or trait
	/// gets no crumb.
	/// </summary>
	void UpdateBreadcrumbs()
	{
		//first delete old crumbs
		while (breadcrumbParent.childCount > 1)
		{
			// Child 0 is the template kept by Awake, so removal takes index 1 until only it
			// remains. Detaching first lowers childCount at once, since Destroy only takes effect
			// at the end of the frame.
			Transform trans = breadcrumbParent.GetChild(1);
			trans.SetParent(null);
			Destroy(trans.gameObject);
		}

		if (selectedExpansion == null)
			return;

		AddCrumb(selectedExpansion.title.ToUpper(), ()=>
		{
			selectedNoertecOrEnemy = NortecOrEnemy.NONE;
			selectedWave = null;
			selectedItemOrTroop = ItemOrTroop.NONE;
			selectedTrait = ItemTrait.NONE;
			Refresh();
		});

		if (selectedNoertecOrEnemy == NortecOrEnemy.NONE)
			return;

		AddCrumb(selectedNoertecOrEnemy.ToString(), () =>
		{
			selectedWave = null;
			selectedItemOrTroop = ItemOrTroop.NONE;
			selectedTrait = ItemTrait.NONE;
			Refresh();
		});

		if (selectedNoertecOrEnemy == NortecOrEnemy.ENEMY)
			return;

		if (selectedItemOrTroop == ItemOrTroop.NONE)
			return;

		AddCrumb(selectedItemOrTroop.ToString(), () =>
		{
			selectedTrait = ItemTrait.NONE;
			selectedWave = null;
			Refresh();
		});
	}

	/// <summary>
	/// Offers buttons only for the next unset level: expansions, then the sides present in
	/// cardsToShow, then waves (for enemies, or nortec troops), then troop or item, then traits for
	/// items.
	/// </summary>
	void ListCategories()
	{
		//first delete old categories
		while (categoryParent.childCount > 1)
		{
			Transform trans = categoryParent.GetChild(1);
			trans.SetParent(null);
			Destroy(trans.gameObject);
		}

		//EXPANSIONS
		if (selectedExpansion == null)
		{
			//add the expansion options
			foreach (Expansion expansion in expansions)
			{
				Expansion e = expansion;
				AddCategory(expansion.title.ToUpper(), () => { selectedExpansion = e; Refresh(); });
			}
			return;
		}

		//ENEMY OR NARTEC
		if (selectedNoertecOrEnemy == NortecOrEnemy.NONE)
		{
			// Find returns the first match or null, and the null card converts to false, so ENEMY
			// appears only when the chosen expansion holds a hive card.
			if (cardsToShow.Find(c=>c.type == CardType.HIVE))
				AddCategory("ENEMY", () => { selectedNoertecOrEnemy = NortecOrEnemy.ENEMY; Refresh(); });

			if (cardsToShow.Find(c => (c.type == CardType.ITEM || c.type == CardType.NORTEC_TROOP)))
				AddCategory("NORTEC", () => { selectedNoertecOrEnemy = NortecOrEnemy.NORTEC; Refresh(); });
			
			return;
		}

		//WAVES
		if (selectedNoertecOrEnemy == NortecOrEnemy.ENEMY || (selectedNoertecOrEnemy == NortecOrEnemy.NORTEC && selectedItemOrTroop == ItemOrTroop.TROOP))
		{
			for (int i = 0; i < WaveNames.Length; i++)
			{
				// Computed inside the loop so each button captures its own wave; capturing the
				// shared loop variable i would give every button its final value of 3.
				int index = i+1;
				AddCategory(WaveNames[i], () => { selectedWave = index; Refresh(); });
			}
			return;
		}

		//ITEM OR NARTEC TROOP
		if (selectedItemOrTroop == ItemOrTroop.NONE)
		{
			if (cardsToShow.Find(c => c.type == CardType.NORTEC_TROOP))
				AddCategory("TROOP", () => { selectedItemOrTroop = ItemOrTroop.TROOP; Refresh(); });

			if (cardsToShow.Find(c => c.type == CardType.ITEM))
				AddCategory("ITEM", () => { selectedItemOrTroop = ItemOrTroop.ITEM; Refresh(); });

			return;
		}

		//TRAITS
		if (selectedItemOrTroop == ItemOrTroop.ITEM)
		{
			//ADD TRAITS
			for (int i = 0; i < Traits.Length; i++)
			{
				ItemTrait t = Traits[i];
				AddCategory(t.ToString(), () => { selectedTrait = t; Refresh(); });
			}
		}
	}



	/// <summary>
	/// Walks the selection levels from the top and returns true at the first unset level; a card
	/// that fails any set level is excluded, and division, resource and weather cards never pass.
	/// With NORTEC, ITEM and ARMOR chosen, a troop fails at the item type check, and an item passes
	/// only if its traits include ARMOR.
	/// </summary>
	bool MeetsCriteria(Card c)
	{
		//Ignore Any irrelevant cards
		if (c.type == CardType.DIVISION)
			return false;
		if (c.type == CardType.RESOURCE)
			return false;
		if (c.type == CardType.WEATHER)
			return false;

		//if there's no expansion selected then just return true here
		if (selectedExpansion == null)
			return true;

		//if the card doesn't belong to the expansion then return false
		if (!selectedExpansion.Contains(c.id))
			return false;

		//if there is no nortec or enemy selection, show everything in the expansion
		if (selectedNoertecOrEnemy == NortecOrEnemy.NONE)
			return true;

		//ENEMY
		if (selectedNoertecOrEnemy == NortecOrEnemy.ENEMY)
		{
			//if we're enemy we don't want to see anything that's not a hive
			if (c.type != CardType.HIVE)
				return false;
			
			//if we're not checking for a wave then nevermind
			if (!selectedWave.HasValue)
				return true;
			
			//if it's not the right wave go home
			return c.wave == selectedWave.Value;
		}

		//NORTEC
		if (c.type != CardType.ITEM && c.type != CardType.NORTEC_TROOP)
			return false;

		// With only the nortec side chosen, both items and troops pass.
		if (selectedItemOrTroop == ItemOrTroop.NONE)
			return true;
		
		//TROOPS
		if (selectedItemOrTroop == ItemOrTroop.TROOP)
		{
			//if it's not a troop then get outta dodge
			if (c.type != CardType.NORTEC_TROOP)
				return false;

			//if we're not checking for a wave then neevermind
			if (!selectedWave.HasValue)
				return true;

			//if it's not the observed wave than no dice
			return c.wave == selectedWave.Value;
		}

		//ITEM
		if (c.type != CardType.ITEM)
			return false;

		// The trait check reads traits from the NortecCard form of the item.
		NortecCard nc = c as NortecCard;

		if (selectedTrait == ItemTrait.NONE)
			return true;

		return nc.traits.Contains(selectedTrait);
	}

	/// <summary>
	/// Rebuilds cardsToShow, then tries to keep the displayed card in view. It looks up that card's
	/// index by id and falls back to 0 when the card was filtered out or none was shown;
	/// OnCardChanged then respawns the view.
	/// </summary>
	private void ListCards()
	{
		cardsToShow.Clear();
		foreach (Card c in allCards)
		{
			if (MeetsCriteria(c))
				cardsToShow.Add(c);
		}
		if (currentCard)
		{
			currentIndex = cardsToShow.FindIndex(c=> { return c.id == currentCard.id; });
			if (currentIndex < 0)
				currentIndex = 0;
		}
		else
		{
			currentIndex = 0;
		}
		
		OnCardChanged();
	}

	void OnCardChanged()
	{
		// Wraps the index. With 5 cards, Prev from index 0 gives -1 and shows index 4, while Next
		// from index 4 gives 5 and shows index 0. An empty list ends at 0 with nothing spawned.
		if (currentIndex < 0)
			currentIndex = Mathf.Max(cardsToShow.Count - 1, 0);
		else if (currentIndex >= cardsToShow.Count)
			currentIndex = 0;

		Card cardToSpawn = null;
		if (currentIndex < cardsToShow.Count)
		{
			cardToSpawn = cardsToShow[currentIndex];
		}
		

		if (currentView)
		{
			// The object is hidden at once and destroyed 0.01 s later, so the old card disappears
			// this frame. currentCard is cleared with it so that it only ever refers to the live
			// clone.
			Destroy(currentView.gameObject, 0.01f);
			currentView.gameObject.SetActive(false);
			currentView = null;
			currentCard = null;
		}

		if (!cardToSpawn)
		{
			UpdateIndexText();
			return;
		}

		// The clone's view and card components are disabled, so the clone only displays and runs
		// none of its per-frame logic.
		currentCard = Instantiate(cardToSpawn);

		currentView = currentCard.view;
		currentView.enabled = false;
		currentCard.enabled = false;


		Transform vt = currentView.transform;
		vt.SetParent(cardPosition);
		vt.localPosition = Vector3.zero;
		vt.localEulerAngles = new Vector3(270, 0, 0);
		// Multiplies the prefab scale by 2.8, adjusted for aspect ratio against 16:9. At 1920x1080
		// the factor stays 2.8; at 1024x768 it is 2.8 × 1.333 / 1.778 ≈ 2.1.
		vt.localScale *= 2.8f * ((1.0f * Screen.width) / Screen.height / 1.7777778f);

		UpdateIndexText();
	}

	/// <summary>
	/// Undoes OnEnable. It closes any zoom, destroys the shown clone, drops the loaded prefabs and
	/// asks Resources to unload assets no longer referenced, then resets the Card.onlyInitView flag
	/// that OnEnable set for the library loads.
	/// </summary>
	private void OnDisable()
	{
		allCards.Clear();

		if (zoomedCard)
		{
			zoomedCard.FullZoomOut(true);
			zoomedCard = null;
			currentView.gameObject.SetActive(true);
			zoomOverlay.gameObject.SetActive(false);
		}

		if (currentView)
		{
			Destroy(currentView.gameObject);
		}
		currentCard = null;
		currentView = null;
		

		Resources.UnloadUnusedAssets();
		Card.onlyInitView = false;
	}

	private void OnEnable()
	{
		// Set before any card is loaded. Ids from all expansions are gathered into one list,
		// CardID.NONE entries are skipped, and each prefab is loaded by its path.
		Card.onlyInitView = true;
		expansions = ExpansionManager.AllExpansions();
		List<CardID> allIds = new List<CardID>();
		foreach (Expansion e in expansions)
		{
			e.GetAllCardIDs(allIds);
		}

		allCards.Clear();
		for (int i = 0; i < allIds.Count; i++)
		{
			if (allIds[i] == CardID.NONE)
				continue;

			allCards.Add(Resources.Load<Card>(Card.PathForID(allIds[i])));
		}

		// Sorts the prefabs by Card's own ordering, which sets the browse order.
		allCards.Sort();

		ResetSelection();
		currentIndex = 0;
		Refresh();
	}

	/// <summary>
	/// Prev and Next rely on OnCardChanged to wrap the index. The zoom variants first close the
	/// zoom, so the old view is restored before it is replaced, then spawn the neighbouring card
	/// and zoom it.
	/// </summary>
	public override void OnButtonClick(string buttonName)
	{
		if (buttonName == "Prev")
		{
			--currentIndex;
			OnCardChanged();
		}
		else if (buttonName == "Next")
		{
			++currentIndex;
			OnCardChanged();
		}
		else if (buttonName == "PrevZoom")
		{
			CloseZoom();

			--currentIndex;
			OnCardChanged();

			Zoom();
		}
		else if (buttonName == "NextZoom")
		{
			CloseZoom();

			++currentIndex;
			OnCardChanged();

			Zoom();
		}
		else
		{
			base.OnButtonClick(buttonName);
		}
	}
}
