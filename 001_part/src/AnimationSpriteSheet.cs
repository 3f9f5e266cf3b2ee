/*
 * Plays a uvX by uvY sprite sheet at fps frames per second by moving and sizing the material's
 * texture window.
 */
using UnityEngine;

[System.Serializable]
public class AnimationSpriteSheet : MonoBehaviour
{
    public int uvX = 4;
    public int uvY = 2;
    public float fps = 24;

    public void Update()
    {
        int i = (int)(Time.time * fps);
        i %= uvX * uvY;

        Vector2 scale = new Vector2(1.0f / uvX, 1.0f / uvY);
        int u = i % uvX;
        int v = i / uvX;
        // Rows are counted down from the top: with a 4x2 sheet, frame 5 gives u=1, v=1 and offset
        // (0.25, 0).
        Vector2 offset = new Vector2(u * scale.x, 1f - scale.y - v * scale.y);

        GetComponent<Renderer>().material.SetTextureOffset("_MainTex", offset);
        GetComponent<Renderer>().material.SetTextureScale("_MainTex", scale);
    }
}
