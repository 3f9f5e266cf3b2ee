/*
 * Moves a pooled projectile forward each frame and raycasts one step ahead against layerMask. On a
 * hit it spawns the impact prefab and a random hit sound once, then despawns after despawnDelay; a
 * projectile that never hits despawns after lifeTime. OnSpawned resets all per-flight state so a
 * reused instance starts fresh.
 */
using UnityEngine;

public class ProjectileEffect : MonoBehaviour
{
	public Transform impactPrefab;
	public AudioClip[] hitSounds;
	public LayerMask layerMask;
	public float despawnDelay;

	public ParticleSystem[] delayedParticles;
	private ParticleSystem[] particles;


	private Transform transform;
	private RaycastHit hitPoint;
	private bool isHit;
	private bool isFXSpawned;
	private float timer;

	public Rigidbody rigidBody;
	public float lifeTime = 5;
	public float velocity = 300.0f;
	public bool isKinematic = true;
	public float RaycastAdvance = 2f;

	protected virtual void Awake()
	{
		transform = GetComponent<Transform>();
		particles = GetComponentsInChildren<ParticleSystem>();
		rigidBody = GetComponent<Rigidbody>();

		if (!isKinematic && !rigidBody)
			Debug.LogError("Non-kinematic projectile without a rigidbody: " + name);
	}

	public virtual void OnSpawned()
	{
		isHit = false;
		isFXSpawned = false;
		timer = 0f;
		hitPoint = new RaycastHit();

		if (rigidBody)
			rigidBody.velocity = velocity * transform.forward;
	}

	public void OnDespawned()
	{
	}

	private void Delay()
	{
		if (particles.Length > 0 && delayedParticles.Length > 0)
		{
			bool found;
			for (int i = 0; i < particles.Length; ++i)
			{
				found = false;
				for (int j = 0; j < delayedParticles.Length; ++j)
				{
					if (particles[i] == delayedParticles[j])
					{
						found = true;
						break;
					}
				}

				particles[i].Stop(false);
				if (!found)
					particles[i].Clear(false);
			}
		}
	}

	void OnProjectileDestroy()
	{
		transform.parent = null;
		PrefabPool.Despawn(transform);
	}

	private void ApplyForce(float force)
	{
		if (hitPoint.rigidbody != null)
			hitPoint.rigidbody.AddForceAtPosition(transform.forward * force, hitPoint.point, ForceMode.VelocityChange);
	}

	private void Update()
	{
		if (isHit)
		{
			if (!isFXSpawned)
			{
				PrefabPool.Spawn(impactPrefab, hitPoint.point + hitPoint.normal * 0.2f, Quaternion.identity, null);
				if(hitSounds.Length > 0)
					SoundManager.FXSound(hitSounds[Random.Range(0, hitSounds.Length)]);
				isFXSpawned = true;
			}
			if (timer >= despawnDelay)
				OnProjectileDestroy();
		}
		else
		{
			// The ray is the next step times RaycastAdvance. For example, velocity 300 at 60 fps
			// gives a 5-unit step and a 10-unit ray, so a hit is found before the projectile
			// passes through.
			if (Physics.Raycast(transform.position, transform.forward, out hitPoint, Step.magnitude * RaycastAdvance, layerMask))
			{
				isHit = true;

				// With a despawn delay, the timer restarts at the hit and Delay stops the
				// particles, clearing all except delayedParticles so those can fade out.
				if (despawnDelay > 0)
				{
					timer = 0f;
					Delay();
				}
			}
			else
			{
				if (timer >= lifeTime)
					OnProjectileDestroy();
			}
			UpdatePosition();
		}
		timer += Time.deltaTime;
	}

	protected virtual void UpdatePosition()
	{
		// Non-kinematic projectiles are moved instead by the rigidbody velocity set in OnSpawned.
		if (isKinematic)
			transform.position += Step;
	}

	protected virtual Vector3 Step
	{
		get
		{
			return transform.forward * Time.deltaTime * velocity;
		}
	}
}
