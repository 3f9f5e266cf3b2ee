/*
 * Renders cards into textures off-screen and caches them per card ID, so later requests reuse a
 * texture or material while it is still alive. GetFrame checks a weak-reference cache first. On a
 * miss it builds a card view, renders it with a disabled orthographic camera into a shared render
 * texture and copies the pixels into a new Texture2D; division and weather IDs are loaded from
 * Resources instead. GetMaterial wraps a frame in an unlit material that is cached the same way.
 * SaveFrame and LoadFrame keep frames on disk as PNG or raw texture bytes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Holds a Unity object through a System.WeakReference so the cache does not keep it from being
/// collected; Target gives null once the reference is no longer alive, and callers use Unity's bool
/// conversion to also treat destroyed objects as missing.
/// </summary>
public class WeakRef<T> where T : UnityEngine.Object
{
    System.WeakReference reference;

    public WeakRef(T obj)
    {
        reference = new System.WeakReference(obj);
    }

    public T Target
    {
        get
        {
            if (reference.IsAlive)
            {
                return reference.Target as T;
            }
            return null;
        }
    }

    public bool IsAlive
    {
        get
        {
            return reference.IsAlive;
        }
    }
}

public class CardFrameManager : MonoBehaviour
{

    /// <summary>
    /// Compares IDs with == and hashes them by their integer value; one shared instance is given to
    /// both cache dictionaries.
    /// </summary>
    struct CardIDComparer : IEqualityComparer<CardID>
    {
        public bool Equals(CardID x, CardID y)
        {
            return x == y;
        }

        public int GetHashCode(CardID obj)
        {
            return (int)obj;
        }
    }

    /// <summary>
    /// Shared world position for the generator object and every card built for rendering, so the
    /// camera 5 units above it, looking down, frames the card.
    /// </summary>
    static readonly Vector3 Position = new Vector3(5000f, 0f, 0f);
    
    static CardIDComparer cardIDComparer = new CardIDComparer();

    const float OrthographicSize = 39.5385f;
    const TextureFormat FrameTextureFormat = TextureFormat.ARGB32;
    const RenderTextureFormat FrameRenderTextureFormat = RenderTextureFormat.ARGB32;

    /// <summary>
    /// Read on each access: low quality gives 370x512 frames, otherwise 739x1024.
    /// </summary>
    static int FrameWidth
    {
        get
        {
            bool lowQuality = Options.lowQuality;
            return lowQuality ? 370 : 739;
        }
    }
    static int FrameHeight
    {
        get
        {
            bool lowQuality = Options.lowQuality;
            return lowQuality ? 512 : 1024;
        }
    }

    static CardFrameManager _instance;
    /// <summary>
    /// Lazy singleton: returns the live instance, or creates a GameObject with this component,
    /// whose Awake registers it.
    /// </summary>
    public static CardFrameManager instance
    {
        get
        {
            if (_instance) return _instance;
            return _instance = new GameObject("CardFrameManager").AddComponent<CardFrameManager>();
        }
    }

    Camera generatorCamera;
    RenderTexture cameraTexture;

    /// <summary>
    /// Weak entries let textures and materials be freed; a collected or destroyed target counts as
    /// a miss and is regenerated.
    /// </summary>
    Dictionary<CardID, WeakRef<Texture2D>> cachedFrames = new Dictionary<CardID, WeakRef<Texture2D>>(64, cardIDComparer);
    Dictionary<CardID, WeakRef<Material>> cachedMaterials = new Dictionary<CardID, WeakRef<Material>>(64, cardIDComparer);
    Shader shader;

    void Awake()
    {
        // A second component removes only itself, not its GameObject, and leaves the first one
        // registered.
        if (_instance)
        {
            Destroy(this);
            return;
        }
        _instance = this;
    }

    bool IsCached(CardID id)
    {
        if (!cachedFrames.ContainsKey(id)) return false;

        if (!cachedFrames[id].Target)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Gives null when there is no entry or the reference was collected; a destroyed but
    /// uncollected texture is still returned and then fails the truth test in GetFrame.
    /// </summary>
    Texture2D GetCached(CardID id)
    {
        if (!cachedFrames.ContainsKey(id)) return null;
        return cachedFrames[id].Target;
    }

    /// <summary>
    /// Overwrites an existing entry, so a regenerated frame replaces the dead reference.
    /// </summary>
    void CacheFrame(CardID id, Texture2D sprite)
    {
        if (!cachedFrames.ContainsKey(id)) cachedFrames.Add(id, new WeakRef<Texture2D>(sprite));
        else cachedFrames[id] = new WeakRef<Texture2D>(sprite);
    }

    void CreateCamera()
    {
        // Built once; later calls return immediately while the camera exists.
        if (generatorCamera) return;

        transform.position = Position;

        GameObject cameraObject = new GameObject("Frame Generator Camera");

        generatorCamera = cameraObject.AddComponent<Camera>();
        Transform cameraTransform = generatorCamera.transform;

        cameraTransform.parent = transform;
        cameraTransform.rotation = Quaternion.LookRotation(Vector3.down);
        cameraTransform.localPosition = new Vector3(0f, 5f, 0f);

        generatorCamera.orthographic = true;
        generatorCamera.orthographicSize = OrthographicSize;

        generatorCamera.clearFlags = CameraClearFlags.SolidColor;
        generatorCamera.backgroundColor = new Color(0, 0, 0, 0);

        // Only objects on the Card layer are drawn, which is why InstantiateCard moves the whole
        // card hierarchy onto that layer.
        generatorCamera.cullingMask = LayerMask.GetMask("Card");
        // Disabled so Unity never renders it on its own; Render draws it once per frame request.
        generatorCamera.enabled = false;

        // Shared target with no depth buffer or mipmaps; Render(false) reuses it for every
        // generated frame.
        cameraTexture = new RenderTexture(FrameWidth, FrameHeight, 0, FrameRenderTextureFormat);
        cameraTexture.depth = 0;
        cameraTexture.useMipMap = false;
        cameraTexture.autoGenerateMips = false;
        cameraTexture.filterMode = FilterMode.Bilinear;
        cameraTexture.anisoLevel = 0;
        cameraTexture.wrapMode = TextureWrapMode.Clamp;
        cameraTexture.name = "Temp RenderTexture";
    }

    void CleanUp()
    {
        Destroy(cameraTexture);
        if (generatorCamera) Destroy(generatorCamera.gameObject);
    }

    void OnDestroy()
    {
        CleanUp();
        _instance = null;
    }

    /// <summary>
    /// Recurses so every child renderer ends on the layer, not just the root.
    /// </summary>
    static void RecursiveChangeLayer(Transform tr, int layer)
    {
        tr.gameObject.layer = layer;
        foreach (Transform child in tr)
        {
            RecursiveChangeLayer(child, layer);
        }
    }

    /// <summary>
    /// The global Card.onlyInitView flag is forced on while loading and restored to its previous
    /// value afterwards; the view is generated at Position with dynamic elements turned off.
    /// </summary>
    static CardView InstantiateCard(CardID id)
    {
        bool onlyView = Card.onlyInitView;
        Card.onlyInitView = true;
        Card cardData = Card.LoadByID(id);
        CardView cardView = CardView.InstantiateView();
        cardView.SetCard(cardData);
        cardView.transform.position = Position;
        cardView.GenerateView();
        cardView.ToggleDynamicElements(false);

        RecursiveChangeLayer(cardView.transform, LayerMask.NameToLayer("Card"));
        Card.onlyInitView = onlyView;
        return cardView;
    }

    /// <summary>
    /// ReadPixels reads from RenderTexture.active, so the rendered texture is made active and the
    /// previous one restored. Apply builds mipmaps only in high quality and, with its second
    /// argument true, makes the texture no longer readable from the CPU.
    /// </summary>
    static Texture2D GenerateSprite(RenderTexture renderTexture)
    {
        bool mipMaps = !Options.lowQuality;
        Texture2D frame = new Texture2D(FrameWidth, FrameHeight, FrameTextureFormat, mipMaps, false);

        RenderTexture oldActiveTexture = RenderTexture.active;
        RenderTexture.active = renderTexture;
        frame.ReadPixels(new Rect(0, 0, FrameWidth, FrameHeight), 0, 0);
        frame.Apply(mipMaps, true);
        RenderTexture.active = oldActiveTexture;

        return frame;
    }

    /// <summary>
    /// With true, a new 16-bit-depth mipmapped texture replaces cameraTexture; with false the one
    /// from CreateCamera is used. It is cleared to transparent before the single render.
    /// </summary>
    RenderTexture Render(bool createRenderTexture)
    {
        if (createRenderTexture)
        {
            cameraTexture = new RenderTexture(FrameWidth, FrameHeight, 16, FrameRenderTextureFormat);
            cameraTexture.useMipMap = true;
            cameraTexture.autoGenerateMips = true;
        }

        generatorCamera.targetTexture = cameraTexture;
        GL.Clear(true, true, Color.clear);
        generatorCamera.Render();
        return cameraTexture;
    }

    /// <summary>
    /// CreateCamera must run before Render. The pixels are copied before the card view is torn
    /// down, and DestroyImmediate is used outside play mode, where Destroy is not allowed.
    /// </summary>
    Texture2D GenerateFrame(CardID id)
    {
        CreateCamera();

        CardView cardView = InstantiateCard(id);

        RenderTexture tex = Render(false);

        Texture2D frame = GenerateSprite(tex);
        if (cardView.centerpiece.sprite)
        {
            // The centerpiece art is unloaded since the copied frame already contains it.
            Resources.UnloadAsset(cardView.centerpiece.sprite.texture);
        }
        if (Application.isPlaying)
        {
            Destroy(cardView.gameObject);
        }
        else
        {
            DestroyImmediate(cardView.gameObject);
        }

        return frame;
    }

    public Texture2D GetFrame(CardID id)
    {
        // NONE returns null and is never cached.
        if (id == CardID.NONE) return null;

        Texture2D result = GetCached(id);

        // Got it
        if (result) return result;

        if (!id.IsDivision() && !id.IsWeather())
        {
            result = GenerateFrame(id);
        }
        else
        {
            // Division and weather IDs load prebuilt art from "CardArt/" plus the ID's folder and
            // name instead of being rendered.
            string path = "CardArt/" + Card.FolderForID(id) + id.ToString();
            result = Resources.Load<Texture2D>(path);
        }

        // A null result is stored as a dead entry, so the next call tries again.
        CacheFrame(id, result);

        return result;
    }

    /// <summary>
    /// The shader is looked up once. A new material is named after the ID, gets its texture from
    /// GetFrame, so the frame cache fills too, and replaces any dead cache entry.
    /// </summary>
    public Material GetMaterial(CardID id)
    {
        if (!shader)
        {
            shader = Shader.Find("Unlit/Texture");
        }

        if (cachedMaterials.ContainsKey(id))
        {
            Material cached = cachedMaterials[id].Target;
            if (cached) return cached;
        }

        Material mat = new Material(shader);

        mat.name = id.ToString();
        mat.mainTexture = GetFrame(id);

        cachedMaterials[id] = new WeakRef<Material>(mat);
        return mat;
    }

    static string GetPath(CardID id, bool png)
    {
        // For an ID named Foo with png false this gives persistentDataPath followed by "/Foo.raw".
        return $"{Application.persistentDataPath}/{id}.{(png ? "png" : "raw")}";
    }

    public static void SaveFrame(CardID id, Texture2D frame, bool png)
    {
        byte[] bytes;

        // PNG is an encoded image; raw is the texture's own pixel bytes, which LoadFrame can read
        // back only at the same size and format.
        if (png)
            bytes = frame.EncodeToPNG();
        else
            bytes = frame.GetRawTextureData();

        File.WriteAllBytes(GetPath(id, png), bytes);
    }

    /// <summary>
    /// Returns null when the file is missing. LoadImage takes its size from the PNG and uploads it
    /// itself; raw bytes must match the current quality size in ARGB32 with no mipmaps, and need
    /// Apply to reach the GPU.
    /// </summary>
    public static Texture2D LoadFrame(CardID id, bool png)
    {
        string basePath = GetPath(id, png);
        if (!File.Exists(basePath)) return null;

        Texture2D frame = new Texture2D(FrameWidth, FrameHeight, FrameTextureFormat, false);
    
        if (png)
            frame.LoadImage(File.ReadAllBytes(basePath));
        else
        {
            frame.LoadRawTextureData(File.ReadAllBytes(basePath));
            frame.Apply();
        }
        return frame;
    }
}
