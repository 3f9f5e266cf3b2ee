/*
 * Buffs the card directly behind this one in its hive container; when there is none, the fallback
 * ability resolves on this card instead, at most once.
 */
using System;
using UnityEngine;

public class BuffNextAbility : BuffAbility 
{
	public Ability noNextEnemyAbility;
	public BuffNextAbility()
	{
	}
	protected override void Start ()
	{
		base.Start ();
		if(noNextEnemyAbility) 
		{
			// Start copies the fallback, parents it to the card and registers it as a triggered
			// ability.
			noNextEnemyAbility = GameObject.Instantiate(noNextEnemyAbility);
			noNextEnemyAbility.transform.SetParent(card.transform);
			noNextEnemyAbility.card = card;
			card.triggeredAbilities.Add(noNextEnemyAbility);
		}
	}
	public override void Resolve (Card[] targets, int optionalParameter)
	{
		if(!PhotonNetwork.isMasterClient) 
		{
			return;
		}
		Card behind = null;
		HiveContainer container = card.container as HiveContainer;
		if(container)
		{
			int idx = container.cards.IndexOf(card);
			// The next index holds the card behind, so idx 2 in a four-card container picks index
			// 3, and the last card gets nothing.
			if(container.Count > idx + 1) 
			{
				behind = container[idx+1];
			}
		} 
		else 
		{
			Debug.LogError("Cant find Container");
		}
		if(behind) 
		{
			base.Resolve(new Card[]{behind}, optionalParameter);
			// The buff is moved under the buffed card's transform.
			base.transform.parent = behind.transform;
		}
		else if(noNextEnemyAbility) 
		{
			noNextEnemyAbility.Resolve(new Card[]{card}, optionalParameter);
			// Nulled so the fallback can only run once.
			noNextEnemyAbility = null;
		}
	}
}
