/*
 * Fires pooled projectiles from origin to target in bursts. Attack fires one burst at once and
 * schedules the remaining bursts at burstInterval, and each burst fires one shot at once and
 * schedules the remaining shots at shotInterval. Every shot aims at a jittered point, spawns the
 * optional muzzle, ballistic and straight projectiles, and plays the attack sound.
 */
using UnityEngine;

public class ProjectileAttackEffect : AttackEffect
{
	public bool artillery = false;
	public Transform muzzlePrefab;
	public Transform projectilePrefab;
	public BallisticProjectile ballisticPrefab;

	public int shotsPerBurst = 3;
	public int numberOfBursts = 1;
	public float shotInterval = 0.05f;
	public float burstInterval = 0.5f;

	public override void Initialize()
	{
		base.Initialize();
		// Warns when the pool holds fewer than the shots in one attack; for example, 3 shots per
		// burst times 2 bursts needs 6.
		if (poolSize < shotsPerBurst * numberOfBursts)
			Debug.LogWarning("PoolSize dangerously low for " + name);

		if (muzzlePrefab)
			PrefabPool.RegisterPrefab(muzzlePrefab, poolSize);

		if (projectilePrefab)
		{
			PrefabPool.RegisterPrefab(projectilePrefab, poolSize);
			var projectile = projectilePrefab.GetComponent<ProjectileEffect>();
			if (projectile)
				PrefabPool.RegisterPrefab(projectile.impactPrefab, poolSize);
		}

		if (ballisticPrefab)
			PrefabPool.RegisterPrefab(ballisticPrefab.transform, poolSize);
	}

	private void Fire()
	{
		if (!origin)
		{
			Debug.LogWarning("origin is null", this);
			return;
		}
		if (!target)
		{
			Debug.LogWarning("target is null", this);
			return;
		}

		var projOrigin = origin.position;
		var projTarget = target.position;

		// Random.Range with ints returns -10..9 and -5..4, so the aim point wanders up to 10 units
		// along x and 5 along z.
		projTarget.x += Random.Range(-10, 10);
		projTarget.z += Random.Range(-5, 5);

		origin.LookAt(projTarget);

		if (muzzlePrefab)
			PrefabPool.Spawn(muzzlePrefab, projOrigin, origin.rotation, origin);

		if (ballisticPrefab)
		{
			ballisticPrefab.AngleShot(origin, target);
			PrefabPool.Spawn(ballisticPrefab.transform, projOrigin, origin.rotation, target);
		}

		if (projectilePrefab)
		{
			Transform projectile;

			if (!artillery)
				PrefabPool.Spawn(projectilePrefab, projOrigin, origin.rotation, target);
			else
			{
				// Artillery mode resets the origin's local rotation and fires one round out along
				// its forward. It then drops a second round from 150 above and 10 to the right of
				// the target, pointed down the target's -up axis. Both rounds have their velocity
				// doubled.
				origin.localRotation = Quaternion.identity;
				projectile = PrefabPool.Spawn(projectilePrefab, projOrigin, Quaternion.LookRotation(origin.forward, origin.up), null);
				if (!projectile)
				{
					Debug.LogWarning("PrefabPool failed to spawn prefab for " + name);
					return;
				}
				projectile.GetComponent<Rigidbody>().velocity *= 2;

				projTarget = target.position;
				projTarget += (target.right * 10);
				projTarget += (target.up * 150);

				projectile = PrefabPool.Spawn(projectilePrefab, projTarget, Quaternion.LookRotation(-target.up, target.right), target);
				if (!projectile)
				{
					Debug.LogWarning("PrefabPool failed to spawn prefab for " + name);
					return;
				}
				projectile.GetComponent<Rigidbody>().velocity *= 2;
			}
		}

		SoundManager.FXSound(attackSound);
	}

	private void Burst()
	{
		Fire();
		if (shotsPerBurst > 1)
			F3DTime.time.AddTimer(shotInterval, shotsPerBurst - 1, new System.Action(Fire));
	}

	public override void Attack(Transform origin, Transform targetTransform)
	{
		base.Attack(origin, targetTransform);
		Burst();

		if (numberOfBursts > 1)
			F3DTime.time.AddTimer(burstInterval, numberOfBursts - 1, new System.Action(Burst));
	}
}
