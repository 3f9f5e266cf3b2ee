/*
 * For each target card, spawns one pooled grenade 20 units above the source card, parents it to
 * that card, aims it at the card's view, and hands it to that view to wait on.
 */
using System.Collections.Generic;
using UnityEngine;

public class GrenadeAbilityEffect : AbilityEffect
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

	public override void Play(List<Card> targets, Card source, List<Card> highlights)
	{

		var origin = source.transform.position;
		origin.y += 20f;

		foreach (var card in targets)
		{
			var projectileTransform = PrefabPool.Spawn(grenade.transform, origin, card.transform.rotation, card.transform);

			var projectile = projectileTransform.GetComponent<GrenadeProjectile>();
			projectile.target = card.view.transform;
			card.view.WaitForAbilityFX(projectile.transform);
		}

		// The base Play runs only after every grenade has been spawned and handed to its target's
		// view.
		base.Play(targets, source, highlights);
	}
}
