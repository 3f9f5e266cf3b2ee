/*
 * Scrolls a texture on this renderer's material at a constant velocity plus a Perlin-noise wobble,
 * adding to the offset each fixed step.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class TextureScroller : MonoBehaviour
{
	public Vector2 velocity;
	public Vector2 noiseIntensity = new Vector2(.1f, .1f);
	public Vector2 noiseFrequency = Vector2.one;
	public string textureName = "_MainTex";

	private Vector2 noiseSeed;
	private Vector2 currentOffset;
	private Material material;

	private void Start()
	{
		material = GetComponent<Renderer>().material;
		noiseSeed = Random.insideUnitCircle * 100f;
		currentOffset = material.GetTextureOffset(textureName);
	}

	private void FixedUpdate()
	{
		var finalVelocity = velocity;
		if (noiseIntensity.x != 0 || noiseIntensity.y != 0)
		{
			// PerlinNoise returns roughly 0..1, so subtracting 0.5 centers the wobble; intensity
			// 0.1 shifts velocity by about ±0.05. The random seed gives each instance its own
			// pattern.
			finalVelocity.x += (Mathf.PerlinNoise(noiseSeed.x, Time.time * noiseFrequency.x) - .5f) * noiseIntensity.x;
			finalVelocity.y += (Mathf.PerlinNoise(noiseSeed.y, Time.time * noiseFrequency.y) - .5f) * noiseIntensity.y;
		}

		currentOffset += finalVelocity * Time.deltaTime;

		material.SetTextureOffset(textureName, currentOffset);
	}
}
