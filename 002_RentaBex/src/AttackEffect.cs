// Base of the effects a card plays when it attacks (GrenadeAttackEffect, ProjectileAttackEffect).
using UnityEngine;

public class AttackEffect : MonoBehaviour
{
	/// <summary>Instances of each pooled prefab the effect keeps for reuse.</summary>
	public int poolSize = 5;
	public AudioClip attackSound;

	/// <summary>The last attack's ends, kept for shots that fire later on a timer.</summary>
	protected Transform origin;
	protected Transform target;

	/// <summary>Prepares the effect once (subclasses register their pooled prefabs).</summary>
	public virtual void Initialize()
	{
	}

	public virtual void Attack(Transform origin, Transform target)
	{
		this.origin = origin;
		this.target = target;
	}
}
