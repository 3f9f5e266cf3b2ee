/*
 * Plays a pooled animation on the lane that holds the first target card, spawned at and under the
 * lane's transform along with the effect sound.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LaneAnimationEffect : AbilityEffect
{
	public Transform animatedFX;

	public override void Initialize()
	{
		base.Initialize();
		PrefabPool.RegisterPrefab(animatedFX, poolSize);
	}

	public override void Play(List<Card> targets, Card source, List<Card> highlights)
	{
		if (targets.Count < 1)
		{
			Debug.LogError("LaneAnimationFX requires at least one target");
			return;
		}

		var card = targets[0];

		DivisionLane lane;

		// Enemy and item cards sit in lane slots; every other card type reads its lane from a hive
		// container.
		if (card.type == CardType.ENEMY || card.type == CardType.ITEM)
			lane = (card.container as LaneSlot).lane;
		else
			lane = (card.container as HiveContainer).lane;

		SoundManager.FXSound(effectSound);
		PrefabPool.Spawn(animatedFX, lane.transform.position, Quaternion.identity, lane.transform);
	}
}
