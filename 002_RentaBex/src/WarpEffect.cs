/*
 * Stretches one pooled warp effect between the first two targets. It spawns 50 above the first,
 * turns to face the second, scales by distance/100 (200 apart gives scale 2), then moves onto the
 * second.
 */
using System.Collections.Generic;
using UnityEngine;

public class WarpEffect : AbilityEffect
{
	public Transform warpEffect;

	public override void Play(List<Card> targets, Card source, List<Card> highlights)
	{
		base.Play(targets, source, highlights);
		var pos1 = targets[0].transform.position;
		pos1.y += 50f;
		var distance = (targets[0].transform.position - targets[1].transform.position).magnitude;

		var fx = PrefabPool.Spawn(warpEffect, pos1, Quaternion.identity, null);

		var pos2 = targets[1].transform.position;
		pos2.y += 50f;

		fx.LookAt(pos2);
		fx.localScale = Vector3.one * (distance / 100f);
		fx.position = pos2;
	}
}
