/*
 * Scrolls the renderer's main texture vertically at a steady rate, moving its offset further
 * negative as time passes.
 */
using UnityEngine;

[System.Serializable]
public class AnimationScrollTexture : MonoBehaviour
{
    public float Speed = 0.25f;

    public void FixedUpdate()
    {
        float offset = Time.time * -Speed;
        GetComponent<Renderer>().material.mainTextureOffset = new Vector2(0, offset);
    }
}
