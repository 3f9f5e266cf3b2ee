/*
 * Plays a one-shot expanding ring. Each OnSpawned resets scale and tint, then runs a coroutine
 * that grows the mesh from zero to scaleSize over scaleTime. After fadeOutDelay, the coroutine
 * also fades _TintColor to clear over fadeOutTime. DebugLoop restarts the pulse when it ends.
 */
using System.Collections;
using UnityEngine;

public class PulsewaveEffect : MonoBehaviour
{
	public float fadeOutDelay = 1;
	public float fadeOutTime = 1;

	public float scaleTime = 1;
	public Vector3 scaleSize = Vector3.one;
	public bool linearScale = true;

	public bool DebugLoop;

	private Transform transform;
	private MeshRenderer meshRenderer;
	private Color defaultColor;
	private Color color;

	private int tintColorRef;

	private void Awake()
	{
		transform = GetComponent<Transform>();
		meshRenderer = GetComponent<MeshRenderer>();
		tintColorRef = Shader.PropertyToID("_TintColor");
		defaultColor = meshRenderer.material.GetColor(tintColorRef);
	}

	private void Start()
	{
		if (DebugLoop)
			OnSpawned();
	}

	private void OnSpawned()
	{
		transform.localScale = Vector3.zero;
		meshRenderer.material.SetColor(tintColorRef, defaultColor);
		color = defaultColor;
		StartCoroutine(PulseWave());
	}

	private IEnumerator PulseWave()
	{
		var accTime = 0f;
		var t = 0f;

		transform.localScale = Vector3.zero;

		var fadeTime = 0f;
		var fadeT = 0f;

		while (true)
		{
			t = Mathf.Clamp01(accTime / scaleTime);
			if (!linearScale)
				t *= (2f - t);

			accTime += Time.deltaTime;
			transform.localScale = Vector3.LerpUnclamped(Vector3.zero, scaleSize, t);

			if (accTime > fadeOutDelay)
			{
				fadeTime += Time.deltaTime;
				fadeT = fadeTime / fadeOutTime;
				color = Color.Lerp(defaultColor, Color.clear, fadeT);

				meshRenderer.material.SetColor(tintColorRef, color);
			}

			// The loop ends only when the fade completes, so with the defaults it lasts about 2
			// seconds even though scaling finished at 1.
			if (fadeTime >= fadeOutTime)
				break;

			yield return null;
		}

		if (DebugLoop)
			OnSpawned();
	}
}
