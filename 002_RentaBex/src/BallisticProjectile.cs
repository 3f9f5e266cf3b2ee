// A pooled shot that flies a ballistic arc: AngleShot aims it (on the prefab, before the pool spawns
// a copy), the spawned copy flies from its spawn point to the target and returns itself to the pool.
using UnityEngine;

public class BallisticProjectile : MonoBehaviour
{
	/// <summary>Launch angle above the horizontal, in degrees.</summary>
	public float angle = 45f;
	public float gravity = 981f;

	// The aim of the last AngleShot, taken by the next copy spawned.
	static Vector3 aimVelocity;
	static float aimFlightTime, aimGravity;

	Vector3 velocity;
	float flightTime, fall, elapsed;
	bool flying;

	/// <summary>The launch velocity that lands a shot from origin on target at the angle.</summary>
	public void AngleShot(Transform origin, Transform target)
	{
		Vector3 delta = target.position - origin.position;
		Vector3 flat = new Vector3(delta.x, 0f, delta.z);
		float distance = flat.magnitude;
		float rad = angle * Mathf.Deg2Rad;
		float rise = distance * Mathf.Sin(rad) / Mathf.Cos(rad) - delta.y;
		if (distance < 0.01f || rise <= 0f || gravity <= 0f)
		{
			// Too close or too steep for the angle: a straight shot lasting one second.
			aimVelocity = delta;
			aimFlightTime = 1f;
			aimGravity = 0f;
			return;
		}
		float speed = Mathf.Sqrt(gravity * distance * distance / (2f * Mathf.Cos(rad) * Mathf.Cos(rad) * rise));
		aimVelocity = flat.normalized * speed * Mathf.Cos(rad) + Vector3.up * speed * Mathf.Sin(rad);
		aimFlightTime = distance / (speed * Mathf.Cos(rad));
		aimGravity = gravity;
	}

	void OnSpawned()
	{
		velocity = aimVelocity;
		flightTime = aimFlightTime;
		fall = aimGravity;
		elapsed = 0f;
		flying = true;
	}

	void OnDespawned()
	{
		flying = false;
	}

	void Update()
	{
		// Only spawned copies fly; the prefab itself stays put.
		if (!flying)
			return;
		float dt = Time.deltaTime;
		transform.position += velocity * dt;
		velocity += Vector3.down * fall * dt;
		elapsed += dt;
		if (elapsed >= flightTime)
			PrefabPool.Despawn(transform);
	}
}
