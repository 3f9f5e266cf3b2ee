/*
 * Moves a pooled grenade along an arc to its target, then plays a random hit sound, spawns the
 * impact prefab under the target and despawns itself; OnDespawned stops any flight still running.
 */
using System.Collections;
using UnityEngine;

public class GrenadeProjectile : MonoBehaviour
{
	public Transform impactPrefab;
	public AudioClip[] hitSounds;
	public Transform target;

	private Coroutine flyCorot;

	public float yOffset = 50f;
	public float flightTime = 2f;

	private void OnSpawned()
	{
		flyCorot = StartCoroutine(FlyToTarget());
	}

	private IEnumerator FlyToTarget()
	{
		var originalPosition = transform.position;

		var elapsed = 0f;
		var t = 0f;

		yield return null;

		while (t < .95f)
		{
			t = elapsed / flightTime;

			var newPosition = Vector3.Lerp(originalPosition, target.position, t);
			// Sin(t*PI) is zero at both ends and peaks at t=0.5, so the arc lifts the grenade by
			// yOffset along z at mid-flight.
			newPosition.z += yOffset * Mathf.Sin(t * Mathf.PI);
			transform.position = newPosition;

			elapsed += Time.deltaTime;
			yield return null;
		}

		SoundManager.FXSound(hitSounds[Random.Range(0, hitSounds.Length)]);
		PrefabPool.Spawn(impactPrefab, transform.position, Quaternion.identity, target);

		PrefabPool.Despawn(transform);
	}

	private void OnDespawned()
	{
		if (flyCorot != null)
		{
			StopCoroutine(flyCorot);
			flyCorot = null;
		}
	}
}
