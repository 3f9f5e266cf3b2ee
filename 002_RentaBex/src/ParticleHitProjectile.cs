/*
 * Plays a random hit sound for each particle collision event reported against another object,
 * capped at three sounds per collision callback.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParticleHitProjectile : MonoBehaviour
{
	public AudioClip[] hitSounds;

	private ParticleSystem ps;
	private List<ParticleCollisionEvent> collisionEvents = new List<ParticleCollisionEvent>();

	private void Start()
	{
		ps = GetComponent<ParticleSystem>();
	}

	private void OnParticleCollision(GameObject other)
	{
		int numCollisionEvents = ps.GetCollisionEvents(other, collisionEvents);
		int count = 0;

		while (count < numCollisionEvents && count < 3)
		{
			SoundManager.FXSound(hitSounds[Random.Range(0, hitSounds.Length)]);
			++count;
		}
	}
}
