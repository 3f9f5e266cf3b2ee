// The effect samples of 001_part, in the scenes the start builds.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Starts the two effect sample scenes, clicks their GUI buttons, and checks the spawned effects,
/// animations, texture offsets and timed destruction.
/// </summary>
public class EffectSamplesTests
{
    /// <summary>
    /// Instantiate appends "(Clone)" to copies, so matching on that suffix finds spawned effects
    /// and skips scene originals. FindObjectsOfType skips inactive objects by default.
    /// </summary>
    static GameObject[] Spawned(string name) =>
        Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Where(g => g.name == name + "(Clone)").ToArray();

    [Fact]
    public void SlashButtonSpawnsItsEffectAndTheZombieAttacksThenIdles()
    {
        Play.Start("SampleSceneGUI");
        Animation zombie = Play.Find("Zombie").GetComponent<Animation>();
        Assert.Equal("idle", zombie.Current);

        // Click arguments are screen points, so moving a button in the sample GUI breaks this
        // click.
        Play.Do("click 140 80");   // second row, fifth button: Slash12

        // Assert.Single fails on zero copies and also on several, so one click must spawn exactly
        // one effect.
        GameObject fx = Assert.Single(Spawned("Slash12"));
        Assert.Equal(new Vector3(0, 1.2f, -1.4f), fx.transform.position);
        Assert.Empty(Spawned("Slash01"));
        Assert.Equal("attack", zombie.Current);
        // The attack clip must have handed back to idle within 1.1 seconds of the click.
        Play.Do("wait 1.1");
        Assert.Equal("idle", zombie.Current);
    }

    [Fact]
    public void BloodButtonSpawnsItsEffectAtItsHeight()
    {
        Play.Start("BL_SampleSceneGUI");
        Play.Do("click 110 80");   // Blood_Splash04, spawned lower than the others
        Assert.Equal(new Vector3(0, 0.5f, 0), Assert.Single(Spawned("Blood_Splash04")).transform.position);
        Play.Do("click 140 50");   // Blood_Object, at the origin
        Assert.Equal(Vector3.zero, Assert.Single(Spawned("Blood_Object")).transform.position);
    }

    [Fact]
    public void TheHoveredButtonsTooltipShowsInTheBottomLabel()
    {
        Play.Start("SampleSceneGUI");
        // Before any hover, no GUI label may carry a tooltip for this button.
        Assert.DoesNotContain("Slash03", Play.Do("show").Split('\n').Where(l => l.StartsWith("GUI label")));
        Play.Do("click 75 45", "wait 0.1");
        // The bottom label sits at x 10 and 30 pixels above the screen's height. Single requires
        // exactly one label at that spot.
        string bottom = Play.Do("show").Split('\n').Single(l => l.StartsWith("GUI label (10," + (Screen.height - 30)));
        Assert.EndsWith(": Slash03", bottom);
    }

    [Fact]
    public void DeadTimeDestroysItsObjectAfterItsTimeAndNotBefore()
    {
        Play.Start("BL_SampleSceneGUI");
        Play.Do("click 15 45");
        GameObject fx = Assert.Single(Spawned("Blood_Explosion"));
        float deadTime = fx.GetComponent<BL_DeadTime>().deadTime;
        // Waiting 0.1 seconds short of deadTime must leave the object alive, and 0.2 more puts it
        // past its time. Unity's overloaded bool is false once the object is destroyed.
        Play.Do("wait " + (deadTime - 0.1f));
        Assert.True(fx);
        Play.Do("wait 0.2");
        Assert.False(fx);

        // The second scene uses the other timer component, DeadTime, and is checked just past its
        // time.
        Play.Start("SampleSceneGUI");
        Play.Do("click 15 45");
        fx = Assert.Single(Spawned("Slash01"));
        Play.Do("wait " + (fx.GetComponent<DeadTime>().deadTime + 0.1f));
        Assert.False(fx);
    }

    [Fact]
    public void SpriteSheetStepsThroughItsFramesFromTheTopRow()
    {
        Play.Start("SampleSceneGUI");
        Play.Do("click 15 45");
        AnimationSpriteSheet sheet = Assert.Single(Spawned("Slash01")).GetComponentInChildren<AnimationSpriteSheet>();
        Material m = sheet.GetComponent<Renderer>().material;
        // Fps is chosen so that Time.time × fps gives 5.5, and the frame index becomes 5. The
        // scale of 0.25 × 0.5 means four columns by two rows, eight frames: 5 gives column 1 of
        // the second row, offset (0.25, 0).
        sheet.fps = 1f / Time.time * 5.5f;   // frame 5 now: u = 1, v = 1
        sheet.Update();
        Assert.Equal(new Vector2(0.25f, 0f), m.GetTextureOffset("_MainTex"));
        Assert.Equal(new Vector2(0.25f, 0.5f), m.GetTextureScale("_MainTex"));
        // 9.5 gives frame 9. With eight frames it wraps to frame 1: column 1 of the first row, at
        // offset y 0.5.
        sheet.fps = 1f / Time.time * 9.5f;   // frame 9 wraps to 1: the top row
        sheet.Update();
        Assert.Equal(new Vector2(0.25f, 0.5f), m.GetTextureOffset("_MainTex"));
    }

    [Fact]
    public void ScrollTextureOffsetFollowsTime()
    {
        Play.Start("SampleSceneGUI");
        Play.Do("click 15 45");
        Renderer strip = Assert.Single(Spawned("Slash01")).GetComponentInChildren<AnimationScrollTexture>().GetComponent<Renderer>();
        Play.Do("wait 1");
        // Only the y offset scrolls, at −0.25 per second of Time.time, and x stays at zero.
        Assert.Equal(new Vector2(0, Time.time * -0.25f), strip.material.mainTextureOffset);
    }

    [Fact]
    public void CameraAndBackgroundTogglesFlipOnEachClick()
    {
        // Both sample scenes must behave the same way, so each runs through the same four clicks.
        foreach (string scene in new[] { "SampleSceneGUI", "BL_SampleSceneGUI" })
        {
            Play.Start(scene);
            Animation cam = Play.Find("Main Camera").GetComponent<Animation>();
            GameObject bg = Play.Find("BG");
            Assert.True(cam.isPlaying);

            // Each click on StopCAM or VisibleBG flips the state, so two clicks restore it.
            Play.Do("click StopCAM");
            Assert.False(cam.isPlaying);
            Play.Do("click StopCAM");
            Assert.True(cam.isPlaying);
            Play.Do("click VisibleBG");
            Assert.False(bg.activeSelf);
            Play.Do("click VisibleBG");
            Assert.True(bg.activeSelf);
        }
    }
}
