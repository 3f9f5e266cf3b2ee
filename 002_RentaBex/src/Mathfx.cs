// Easing helpers of the card animations: each eases t in 0..1 from a value to another.
using UnityEngine;

public static class Mathfx
{
	/// <summary>Hermite ease in and out (3t² - 2t³).</summary>
	public static float SmoothStep(float from, float to, float t)
	{
		t = Mathf.Clamp01(t);
		return Mathf.Lerp(from, to, t * t * (3f - 2f * t));
	}

	/// <summary>Eases in: slow start, fast end (1 - cos).</summary>
	public static float Coserp(float from, float to, float t)
	{
		return Mathf.Lerp(from, to, 1f - Mathf.Cos(Mathf.Clamp01(t) * Mathf.PI * 0.5f));
	}

	/// <summary>Overshoots the end and settles back on it, a springy bounce.</summary>
	public static float Berp(float from, float to, float t)
	{
		t = Mathf.Clamp01(t);
		t = (Mathf.Sin(t * Mathf.PI * (0.2f + 2.5f * t * t * t)) * Mathf.Pow(1f - t, 2.2f) + t) * (1f + 1.2f * (1f - t));
		return from + (to - from) * t;
	}
}
