using System.Collections.Generic;
using UnityEngine;

public class Expansion : MonoBehaviour
{
	public string unibillID;

	public uint steamAppID;

	public string USDPrice;

	public string title;

	public Color color;

	[TextArea(2, 10)]
	public string description;

	public ExpansionID id;

	public EnemyType enemyType;

	public Sprite icon;

	public Sprite coverArt;

	public Sprite largeCoverArt;

	public Division[] divisions;

	public CardID[] troopCards;

	public CardID[] itemCards;

	public int extraBosses;

	public ExpansionID requiredCore = ExpansionID.NONE;

	public List<ExpansionID> requiredExpansions = new List<ExpansionID>();

	public CardID militia = CardID.NONE;

	public CardID[] hiveWave1;

	public CardID[] bossesWave1;

	public CardID[] hiveWave2;

	public CardID[] bossesWave2;

	public CardID[] hiveWave3;

	public CardID[] bossesWave3;

	public CardQty[] weatherCards;

	public static Expansion LoadByID(ExpansionID idToLoad)
	{
		Expansion expansion = Resources.Load<Expansion>("Expansions/" + idToLoad);
		return expansion;
	}

	public bool Unlocked
	{
		get
		{
			// NONE is treated as always owned.
			if (id == ExpansionID.NONE)
			{
				return true;
			}
			return ExpansionManager.HasExpansion(this);
		}
	}

	public string Price
	{
		get
		{
			return ExpansionManager.GetPrice(this);
		}
	}

	public bool IsCore
	{
		get
		{
			return id == ExpansionID.DREADMIRE || id == ExpansionID.ONSLAUGHT;
		}
	}

	public virtual int InitializeItems(List<CardID> itemsBag)
	{
		CardID[] array = itemCards;
		// Upgraded items stay out of the pool; they enter play through AddUpgradedItemToDeck.
		foreach (CardID cardID in array)
		{
			if (!cardID.IsUpgradedItem())
			{
				itemsBag.Add(cardID);
			}
		}
		// Always 0 here; subclasses may override.
		return 0;
	}

	public virtual void AddUpgradedItemToDeck(DashboardDeck deck)
	{
		CardID cardID = deck.card_id;
		if (!cardID.HasUpgradedItem())
		{
			return;
		}
		CardID upgradedItem = cardID.GetUpgradedItem();
		// Only adds the upgrade if this expansion lists it.
		if (Contains(upgradedItem))
		{
			GameObject gameObject = PhotonNetwork.InstantiateSceneObject(Card.PathForID(upgradedItem), Vector3.zero, Quaternion.identity, 0, null);
			Card component = gameObject.GetComponent<Card>();
			// Upper bound is exclusive, so the card can land anywhere from top to bottom; with 5
			// cards the index is 0 to 5.
			deck.InsertCardAt(component, Random.Range(0, deck.Count + 1));
			if ((bool)deck.view)
			{
				deck.view.ArrangeCards();
			}
		}
	}

	public bool Contains(CardID card)
	{
		// Militia is not checked here, though GetAllCardIDs includes it.
		Division[] array = divisions;
		foreach (Division division in array)
		{
			if (division.id == card)
			{
				return true;
			}
		}
		CardID[] array2 = troopCards;
		foreach (CardID cardID in array2)
		{
			if (cardID == card)
			{
				return true;
			}
		}
		array2 = itemCards;
		foreach (CardID cardID2 in array2)
		{
			if (cardID2 == card)
			{
				return true;
			}
		}
		array2 = hiveWave1;
		foreach (CardID cardID3 in array2)
		{
			if (cardID3 == card)
			{
				return true;
			}
		}
		array2 = bossesWave1;
		foreach (CardID cardID4 in array2)
		{
			if (cardID4 == card)
			{
				return true;
			}
		}
		array2 = hiveWave2;
		foreach (CardID cardID5 in array2)
		{
			if (cardID5 == card)
			{
				return true;
			}
		}
		array2 = bossesWave2;
		foreach (CardID cardID6 in array2)
		{
			if (cardID6 == card)
			{
				return true;
			}
		}
		array2 = hiveWave3;
		foreach (CardID cardID7 in array2)
		{
			if (cardID7 == card)
			{
				return true;
			}
		}
		array2 = bossesWave3;
		foreach (CardID cardID8 in array2)
		{
			if (cardID8 == card)
			{
				return true;
			}
		}
		return false;
	}

	public void GetAllCardIDs(List<CardID> cardList)
	{
		// Compares against the enum's zero value.
		if (militia != 0)
		{
			cardList.Add(militia);
		}
		cardList.AddRange(troopCards);
		cardList.AddRange(itemCards);
		cardList.AddRange(hiveWave1);
		cardList.AddRange(bossesWave1);
		cardList.AddRange(hiveWave2);
		cardList.AddRange(bossesWave2);
		cardList.AddRange(hiveWave3);
		cardList.AddRange(bossesWave3);
		// Remove drops only the first NONE entry; any further NONE entries stay in the list.
		cardList.Remove(CardID.NONE);
	}
}
