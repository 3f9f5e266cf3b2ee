// The scenes' root objects, as the player would load them from the scene files, which are not written:
// each builder creates only the objects and components the code expects there and sets the fields it
// needs. Everything else comes from the code and from the prefabs in 002_RentaBex/Resources.
using System;
using UnityEngine;
using UnityEngine.Host;

public static partial class Scenes
{
    /// <summary>Registers every scene by name, in build order.</summary>
    public static void Register()
    {
        RegisterMenus();
        RegisterGame();
        RegisterDebug();
        Add("AchievementTester", AchievementTester);
        Add("SampleSceneGUI", SampleSceneGUI);
        Add("BL_SampleSceneGUI", BloodSampleSceneGUI);
    }

    /// <summary>The boot and menu scenes (MenuScenes.cs) and the game's scenes (GameScene.cs).</summary>
    static partial void RegisterMenus();
    static partial void RegisterGame();
    /// <summary>The debug scene XenoDebugger (DebugScenes.cs); AchievementTester is in AchievementScenes.cs.</summary>
    static partial void RegisterDebug();

    /// <summary>Starts the player on a scene and lets the boot run (the intro plays for two seconds) before input is read.</summary>
    public static void Boot(string scene)
    {
        Runtime.Start(scene);
        Runtime.Wait(3);
    }

    static void Add(string name, Action build)
    {
        Runtime.SceneBuilders[name] = build;
        if (!Runtime.BuildScenes.Contains(name)) Runtime.BuildScenes.Add(name);
    }

    static T Object<T>(string name, Transform parent = null) where T : Component
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    static AnimationClip Clip(string name, float length, WrapMode wrap = WrapMode.Once)
    {
        var clip = new AnimationClip { name = name, legacy = true, wrapMode = wrap };
        clip.SetCurve("", typeof(Transform), "localPosition.x", AnimationCurve.Linear(0, 0, length, 0));
        return clip;
    }

    static Animation Animated(GameObject go, string defaultClip, params AnimationClip[] clips)
    {
        var anim = go.AddComponent<Animation>();
        foreach (AnimationClip c in clips) anim.AddClip(c, c.name);
        anim.clip = defaultClip == null ? null : anim.GetClip(defaultClip);
        anim.playAutomatically = defaultClip != null;
        return anim;
    }

    // ---------------------------------------------------------------- 001_part: the effect samples

    /// <summary>An effect prefab: a blank placeholder that dies after its time, with a flipbook and a scrolling strip.</summary>
    static GameObject Effect<TDeadTime>(string name, Action<TDeadTime> setTime) where TDeadTime : Component
    {
        GameObject fx = Prefabs.NewAsset(name);
        setTime(fx.AddComponent<TDeadTime>());
        GameObject sheet = Prefabs.NewAsset("SpriteSheet");
        sheet.transform.SetParent(fx.transform, false);
        sheet.AddComponent<MeshRenderer>();
        sheet.AddComponent<AnimationSpriteSheet>();
        GameObject strip = Prefabs.NewAsset("ScrollStrip");
        strip.transform.SetParent(fx.transform, false);
        strip.AddComponent<MeshRenderer>();
        strip.AddComponent<AnimationScrollTexture>();
        return fx;
    }

    /// <summary>The camera with its looping move, the background, and the two clickable toggles.</summary>
    static void SampleStage<TStopCam, TVisibleBG>(Action<TStopCam, Animation> setCam, Action<TVisibleBG, GameObject> setBG)
        where TStopCam : Component where TVisibleBG : Component
    {
        var cam = new GameObject("Main Camera") { tag = "MainCamera" };
        Animation camAnim = Animated(cam, "CameraMove", Clip("CameraMove", 4, WrapMode.Loop));
        var bg = new GameObject("BG");
        bg.AddComponent<MeshRenderer>();
        TStopCam stop = Object<TStopCam>("StopCAM");
        stop.gameObject.AddComponent<BoxCollider>();
        setCam(stop, camAnim);
        TVisibleBG visible = Object<TVisibleBG>("VisibleBG");
        visible.gameObject.AddComponent<BoxCollider>();
        setBG(visible, bg);
    }

    static void SampleSceneGUI()
    {
        SampleStage<StopCAM, VisibleBG>((s, a) => s.camAnim = a, (v, bg) => v.BG = bg);
        var zombie = new GameObject("Zombie");
        Animated(zombie, "idle", Clip("attack", 1), Clip("idle", 2, WrapMode.Loop));
        SampleSceneGUI gui = Object<SampleSceneGUI>("SampleSceneGUI");
        gui.zombie = zombie;
        GameObject[] fx = new GameObject[12];
        for (int i = 0; i < fx.Length; i++) fx[i] = Effect<DeadTime>("Slash" + (i + 1).ToString("00"), d => d.deadTime = 2);
        gui.effect01 = fx[0]; gui.effect02 = fx[1]; gui.effect03 = fx[2]; gui.effect04 = fx[3];
        gui.effect05 = fx[4]; gui.effect06 = fx[5]; gui.effect07 = fx[6]; gui.effect08 = fx[7];
        gui.effect09 = fx[8]; gui.effect10 = fx[9]; gui.effect11 = fx[10]; gui.effect12 = fx[11];
    }

    static void BloodSampleSceneGUI()
    {
        SampleStage<BL_StopCAM, BL_VisibleBG>((s, a) => s.camAnim = a, (v, bg) => v.BG = bg);
        BL_SampleSceneGUI gui = Object<BL_SampleSceneGUI>("BL_SampleSceneGUI");
        string[] names = { "Blood_Explosion", "Blood_FallDown", "Blood_Myst_Cone", "Blood_Myst_Sphere", "Blood_Object",
            "Blood_Splash_Cone", "Blood_Splash_Sphere", "Blood_Splash01", "Blood_Splash02", "Blood_Splash03", "Blood_Splash04" };
        GameObject[] fx = Array.ConvertAll(names, n => Effect<BL_DeadTime>(n, d => d.deadTime = 3));
        gui.effect01 = fx[0]; gui.effect02 = fx[1]; gui.effect03 = fx[2]; gui.effect04 = fx[3];
        gui.effect05 = fx[4]; gui.effect06 = fx[5]; gui.effect07 = fx[6]; gui.effect08 = fx[7];
        gui.effect09 = fx[8]; gui.effect10 = fx[9]; gui.effect11 = fx[10];
    }
}
