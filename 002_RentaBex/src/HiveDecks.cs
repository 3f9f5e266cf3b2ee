/*
 * In Awake, copies the hive and boss deck lists set on this component into static fields on Game,
 * so other code can read them from there.
 */
using UnityEngine;
using System.Collections.Generic;

public class HiveDecks : MonoBehaviour
{
	#region Attributes
	public List<CardIDContainer> hiveDecks = new List<CardIDContainer>();
	public List<CardIDContainer> bossDecks = new List<CardIDContainer>();
	#endregion

	#region Unity Events
	void Awake()
	{
		Game.hiveDecks = this.hiveDecks;
		Game.bossDecks = this.bossDecks;
	}
	#endregion
}
