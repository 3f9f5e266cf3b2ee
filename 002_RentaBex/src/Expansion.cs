/*
 * Holds one expansion's card lists and is loaded as a resource by its id. Whether it is unlocked,
 * and its price, come from ExpansionManager. It checks whether a card id belongs to any of its
 * lists and copies its ids into lists the caller supplies. Only non-upgraded items go into the
 * item bag. AddUpgradedItemToDeck later shuffles one upgraded copy into a deck whose item has one,
 * if this expansion contains it.
 */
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
		// The path comes from the enum's name. For example, DREADMIRE loads
		// "Expansions/DREADMIRE". If no asset exists at that path, the result is null.
		Expansion expansion = Resources.Load<Expansion>("Expansions/" + idToLoad);
		return expansion;
	}

	public bool Unlocked
	{
		get
		{
			// An expansion whose id is NONE counts as unlocked without asking ExpansionManager.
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

	/// <summary>
	/// Upgraded items are left out of the bag and are added per deck by AddUpgradedItemToDeck. This
	/// base version always returns 0.
	/// </summary>
	public virtual int InitializeItems(List<CardID> itemsBag)
	{
		foreach (CardID cardID in itemCards)
		{
			if (!cardID.IsUpgradedItem())
			{
				itemsBag.Add(cardID);
			}
		}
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
		if (Contains(upgradedItem))
		{
			GameObject upgradedObject = PhotonNetwork.InstantiateSceneObject(Card.PathForID(upgradedItem), Vector3.zero, Quaternion.identity, 0, null);
			Card upgradedCard = upgradedObject.GetComponent<Card>();
			// The integer Random.Range excludes its upper bound, so the insert index runs from 0
			// to Count inclusive. With 3 cards, the index can be 0, 1, 2 or 3, which includes the
			// end of the deck.
			deck.InsertCardAt(upgradedCard, Random.Range(0, deck.Count + 1));
			if (deck.view)
			{
				deck.view.ArrangeCards();
			}
		}
	}

	/// <summary>
	/// Searches divisions, troops, items and every hive and boss wave, and returns at the first
	/// match. Militia and weather cards are not searched.
	/// </summary>
	public bool Contains(CardID card)
	{
		foreach (Division division in divisions)
		{
			if (division.id == card)
			{
				return true;
			}
		}
		foreach (CardID cardID in troopCards)
		{
			if (cardID == card)
			{
				return true;
			}
		}
		foreach (CardID cardID in itemCards)
		{
			if (cardID == card)
			{
				return true;
			}
		}
		foreach (CardID cardID in hiveWave1)
		{
			if (cardID == card)
			{
				return true;
			}
		}
		foreach (CardID cardID in bossesWave1)
		{
			if (cardID == card)
			{
				return true;
			}
		}
		foreach (CardID cardID in hiveWave2)
		{
			if (cardID == card)
			{
				return true;
			}
		}
		foreach (CardID cardID in bossesWave2)
		{
			if (cardID == card)
			{
				return true;
			}
		}
		foreach (CardID cardID in hiveWave3)
		{
			if (cardID == card)
			{
				return true;
			}
		}
		foreach (CardID cardID in bossesWave3)
		{
			if (cardID == card)
			{
				return true;
			}
		}
		return false;
	}

	public void GetAllCardIDs(List<CardID> cardList)
	{
		// A militia with the value 0 is skipped. Divisions and weather cards are never collected.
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
		// Removes only the first CardID.NONE entry in the list.
		cardList.Remove(CardID.NONE);
	}
}
