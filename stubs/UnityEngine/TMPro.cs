// Stand-in of the TextMesh Pro package (see README.md): texts that hold their values and draw nothing;
// `show` lists them like UI texts.
using System;
using UnityEngine;
using UnityEngine.Host;
using UnityEngine.UI;

namespace TMPro
{
    [Flags]
    public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16, SmallCaps = 32, Strikethrough = 64 }

    public abstract class TMP_Text : MaskableGraphic, IShowable
    {
        protected string m_text = "";
        public virtual string text { get { return m_text; } set { m_text = value ?? ""; } }
        public FontStyles fontStyle { get; set; }
        public float fontSize { get; set; } = 36f;

        string IShowable.Show() { return Shown && m_text.Length > 0 ? Screenful.Line(m_text) : null; }
    }

    public class TextMeshPro : TMP_Text { }
    public class TextMeshProUGUI : TMP_Text { }

    public abstract class TMP_Asset : ScriptableObject { }
    public class TMP_FontAsset : TMP_Asset { }

    [Serializable]
    public struct VertexGradient { }
}
