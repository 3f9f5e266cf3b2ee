// Stand-in of the Unity engine (see README.md): textures, sprites, fonts, sound, particles, lines and the
// animator. Nothing is drawn or played: images are blank (a texture holds only pixels loaded into it),
// values are held, an animator state lasts a short simulated time.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using UnityEngine.Host;

namespace UnityEngine
{
    public class Texture2D : Texture
    {
        readonly TextureFormat format = TextureFormat.RGBA32;
        /// <summary>Four bytes a pixel in the texture's format, bottom row first; null while blank.</summary>
        [NonSerialized] byte[] data;

        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { this.format = format; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain, bool linear) : this(width, height, format, mipChain) { }

        /// <summary>Copies from the active render texture, on which nothing is ever drawn: the region becomes blank.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            if (data == null) return;
            int w = Math.Min((int)source.width, width - destX);
            for (int y = destY; y < Math.Min(destY + (int)source.height, height) && w > 0; y++) Array.Clear(data, (y * width + destX) * 4, w * 4);
        }
        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
        public byte[] GetRawTextureData() { return data != null ? (byte[])data.Clone() : new byte[width * height * 4]; }
        public void LoadRawTextureData(byte[] raw)
        {
            if (raw.Length < width * height * 4) throw new UnityException("LoadRawTextureData: not enough data provided (will result in overread).");
            data = raw.Take(width * height * 4).ToArray();
        }
        public byte[] EncodeToPNG()
        {
            byte[] rgba = GetRawTextureData();
            if (format == TextureFormat.ARGB32)
                for (int i = 0; i < rgba.Length; i += 4) { byte a = rgba[i]; Array.Copy(rgba, i + 1, rgba, i, 3); rgba[i + 3] = a; }
            return Png.Encode(width, height, rgba);
        }
        /// <summary>Takes a PNG's size; its pixels are not decoded, so the texture is blank.</summary>
        public bool LoadImage(byte[] bytes)
        {
            if (!Png.Size(bytes, out int w, out int h)) return false;
            width = w; height = h; data = null;
            return true;
        }
    }

    public class UnityException : Exception { public UnityException(string message) : base(message) { } }

    /// <summary>PNG files of 8-bit RGBA pixels, as the engine writes them.</summary>
    static class Png
    {
        static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        internal static byte[] Encode(int w, int h, byte[] rgba)
        {
            var rows = new MemoryStream();
            using (var z = new ZLibStream(rows, CompressionLevel.Fastest, true))
                for (int y = h - 1; y >= 0; y--) { z.WriteByte(0); z.Write(rgba, y * w * 4, w * 4); }
            var png = new MemoryStream();
            png.Write(Signature, 0, 8);
            var header = new byte[13];
            BigEndian(header, 0, w); BigEndian(header, 4, h); header[8] = 8; header[9] = 6;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", rows.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            BigEndian(head, 0, data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            var crc = new byte[4];
            BigEndian(crc, 0, (int)Crc32.Of(data, Crc32.Update(0xFFFFFFFF, head, 4, 4)));
            s.Write(head, 0, 8); s.Write(data, 0, data.Length); s.Write(crc, 0, 4);
        }

        static void BigEndian(byte[] b, int at, int v) { for (int i = 0; i < 4; i++) b[at + i] = (byte)(v >> (24 - 8 * i)); }

        internal static bool Size(byte[] png, out int w, out int h)
        {
            w = h = 0;
            if (png == null || png.Length < 24 || !png.Take(8).SequenceEqual(Signature)) return false;
            w = png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19];
            h = png[20] << 24 | png[21] << 16 | png[22] << 8 | png[23];
            return true;
        }
    }

    static class Crc32
    {
        static readonly uint[] table = Enumerable.Range(0, 256).Select(n =>
        {
            uint c = (uint)n;
            for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
            return c;
        }).ToArray();
        internal static uint Update(uint crc, byte[] b, int offset, int count)
        {
            for (int i = offset; i < offset + count; i++) crc = table[(crc ^ b[i]) & 0xFF] ^ (crc >> 8);
            return crc;
        }
        internal static uint Of(byte[] b, uint crc = 0xFFFFFFFF) { return Update(crc, b, 0, b.Length) ^ 0xFFFFFFFF; }
    }

    public sealed class RenderTexture : Texture
    {
        RenderTexture() { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { this.width = width; this.height = height; this.depth = depth; }
        public int depth { get; set; }
        public bool useMipMap { get; set; }
        public bool autoGenerateMips { get; set; } = true;
        public static RenderTexture active { get; set; }
    }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7 }

    public sealed class Sprite : Object
    {
        Texture2D m_Texture;
        /// <summary>A placeholder sprite has a blank texture of its own.</summary>
        public Texture2D texture => m_Texture ? m_Texture : (m_Texture = new Texture2D { name = name });
        /// <summary>
        /// The rect, pivot and pixelsPerUnit arguments are ignored, so only the texture and its
        /// name are kept; Unity's sprite stores them as its rect, pivot and pixels per unit.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { m_Texture = texture, name = texture ? texture.name : "" };
        }
    }

    public class TextAsset : Object
    {
        public string m_Text = "";
        public string text => m_Text;
    }

    /// <summary>The built-in font's metrics (a 16-pixel sans-serif), scaled to the size asked.</summary>
    public class Font : Object
    {
        /// <summary>
        /// lineHeight and ascent are fixed for every font, whereas Unity reports each font's own
        /// metrics.
        /// </summary>
        public int lineHeight => 18;
        public int ascent => 14;
        /// <summary>
        /// Nothing is done here, and GetCharacterInfo still answers for every non-control
        /// character; in Unity, GetCharacterInfo only finds characters already requested into the
        /// font texture.
        /// </summary>
        public void RequestCharactersInTexture(string characters, int size, FontStyle style) { }
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style)
        {
            info = new CharacterInfo();
            if (char.IsControl(ch)) return false;
            bool blank = char.IsWhiteSpace(ch), bold = style == FontStyle.Bold || style == FontStyle.BoldAndItalic;
            info.advance = Mathf.RoundToInt(size * ((blank ? 0.28f : char.IsUpper(ch) || char.IsDigit(ch) ? 0.62f : 0.5f) + (bold ? 0.05f : 0)));
            info.maxX = blank ? 0 : info.advance;
            info.minY = blank || "gjpqy".IndexOf(ch) < 0 ? 0 : -Mathf.RoundToInt(size * 0.2f);
            info.maxY = blank ? 0 : Mathf.RoundToInt(size * 0.72f);
            return true;
        }
    }

    public struct CharacterInfo
    {
        public int advance { get; set; }
        public int minX { get; set; }
        public int maxX { get; set; }
        public int minY { get; set; }
        public int maxY { get; set; }
        public int glyphHeight => maxY - minY;
        public Vector2 uvBottomLeft { get; set; }
        public Vector2 uvBottomRight { get; set; }
        public Vector2 uvTopLeft { get; set; }
        public Vector2 uvTopRight { get; set; }
    }

    /// <summary>Fetches nothing: done a frame after it is made, with a blank texture.</summary>
    public class WWW
    {
        readonly int frame = Time.frameCount;
        public WWW(string url) { this.url = url; }
        public string url { get; }
        public bool isDone => Time.frameCount > frame;
        public Texture2D texture => new Texture2D { name = url };
    }

    public class AudioClip : Object { }
    public class AudioBehaviour : Behaviour { }
    public sealed class AudioSource : AudioBehaviour { }

    /// <summary>Simulates no particles: the modules are live views of the values the system holds.</summary>
    public sealed class ParticleSystem : Component
    {
        public bool m_EmissionEnabled = true;
        public MinMaxCurve m_VelocityX;
        [NonSerialized] bool stopped;

        public EmissionModule emission => new EmissionModule(this);
        public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule(this);
        public void Stop(bool withChildren) { foreach (ParticleSystem p in Systems(withChildren)) p.stopped = true; }
        /// <summary>No particles are alive, so there are none to remove.</summary>
        public void Clear(bool withChildren) { }
        IEnumerable<ParticleSystem> Systems(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }; }

        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }
            public bool enabled { get { return system.m_EmissionEnabled; } set { system.m_EmissionEnabled = value; } }
        }
        public struct VelocityOverLifetimeModule
        {
            readonly ParticleSystem system;
            internal VelocityOverLifetimeModule(ParticleSystem system) { this.system = system; }
            public MinMaxCurve x { get { return system.m_VelocityX; } set { system.m_VelocityX = value; } }
        }
        [Serializable]
        public struct MinMaxCurve
        {
            public float constantMin, constantMax;
        }
    }

    public struct ParticleCollisionEvent { }

    public static class ParticlePhysicsExtensions
    {
        /// <summary>No particles fly, so none collide.</summary>
        public static int GetCollisionEvents(this ParticleSystem ps, GameObject go, List<ParticleCollisionEvent> collisionEvents)
        {
            collisionEvents.Clear();
            return 0;
        }
    }

    public sealed class LineRenderer : Renderer
    {
        public Vector3[] m_Positions = { Vector3.zero, new Vector3(0, 0, 1) };
        public bool useWorldSpace { get; set; } = true;
        public void SetVertexCount(int count) { Array.Resize(ref m_Positions, count); }
        public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
        public void SetPositions(Vector3[] positions) { Array.Copy(positions, m_Positions, Math.Min(positions.Length, m_Positions.Length)); }
    }

    /// <summary>A state played starts on the next frame and is left after StateLength simulated seconds.</summary>
    public sealed class Animator : Behaviour
    {
        const float StateLength = 0.5f;
        [NonSerialized] int state, startFrame;
        [NonSerialized] float endTime;

        public static int StringToHash(string name) { return (int)Crc32.Of(Encoding.UTF8.GetBytes(name)); }
        public void Play(int stateNameHash)
        {
            state = stateNameHash;
            startFrame = Time.frameCount + 1;
            endTime = Time.time + Runtime.FrameStep + StateLength;
        }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            bool inState = Time.frameCount >= startFrame && Time.time < endTime - 1e-4f;
            return new AnimatorStateInfo { shortNameHash = inState ? state : 0 };
        }
    }

    public struct AnimatorStateInfo
    {
        public int shortNameHash { get; internal set; }
    }
}
