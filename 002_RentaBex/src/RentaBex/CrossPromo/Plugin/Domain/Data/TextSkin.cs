/*
 * Serializable text style holding a TextMeshPro font asset, a font size and a vertex gradient.
 */
using TMPro;
using UnityEngine;

namespace RentaBex.CrossPromo.Plugin.Domain.Data
{
    [System.Serializable]
    public class TextSkin
    {
        public TMP_FontAsset Font;

        public int FontSize;

        public VertexGradient Gradient;
    }
}
