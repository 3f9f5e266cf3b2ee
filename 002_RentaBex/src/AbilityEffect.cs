// Base of the visual effects an ability plays on its targets (GrenadeAbilityEffect, LaneAnimationEffect, WarpEffect).
using System.Collections.Generic;
using UnityEngine;

public class AbilityEffect : MonoBehaviour
{
	/// <summary>Instances of each pooled prefab the effect keeps for reuse.</summary>
	public int poolSize = 5;
	public AudioClip effectSound;

	/// <summary>Prepares the effect once (subclasses register their pooled prefabs).</summary>
	public virtual void Initialize()
	{
	}

	public virtual void Play(List<Card> targets, Card source, List<Card> highlights)
	{
		SoundManager.FXSound(effectSound);
	}

	public void Play(Card target, Card source)
	{
		Play(new List<Card> { target }, source, null);
	}

	/// <summary>The effect aimed at the base rather than at cards: its sound only.</summary>
	public virtual void PlayOnBase(Card source)
	{
		SoundManager.FXSound(effectSound);
	}
}
