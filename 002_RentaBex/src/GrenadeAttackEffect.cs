/*
 * Attack version of the grenade effect: Initialize pools the grenade and its impact prefab, and
 * each Attack spawns one grenade 20 units above the origin, parented to and aimed at the target
 * transform.
 */
using UnityEngine;

public class GrenadeAttackEffect : AttackEffect
{
	public GrenadeProjectile grenade;

	public override void Initialize()
	{
		base.Initialize();
		if (grenade)
		{
			PrefabPool.RegisterPrefab(grenade.transform, poolSize);
			if (grenade.impactPrefab)
				PrefabPool.RegisterPrefab(grenade.impactPrefab, poolSize);
		}
	}

	public override void Attack(Transform origin, Transform target)
	{
		base.Attack(origin, target);
		var tOrigin = origin.position;
		tOrigin.y += 20f;
		var tGrenade = PrefabPool.Spawn(grenade.transform, tOrigin, target.rotation, target);

		var g = tGrenade.GetComponent<GrenadeProjectile>();
		g.target = target;
	}
}
