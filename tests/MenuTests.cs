// The boot and the menus, in the scenes the start builds: main menu, navigation, options, callsign,
// privacy, credits, extras and quitting.
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Host;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Boots the app into fresh or reused data folders and drives its menus by path. It checks what is
/// shown, stored in PlayerPrefs, or logged.
/// </summary>
public class MenuTests
{
    /// <summary>
    /// These path prefixes point at the options screen and at the dialog clones that the menus
    /// instantiate.
    /// </summary>
    const string Opt = "MenuCanvas/Options/OptionsScreen(Clone)/";
    const string Dialog = "MenuCanvas/ConfirmDialog(Clone)/";
    const string NameDialog = "MenuCanvas/NameSelectionDialog(Clone)/";

    /// <summary>
    /// Each call makes a new, empty folder, so a boot on it is a first run.
    /// </summary>
    static string NewFolder() => Directory.CreateTempSubdirectory("game-test").FullName;

    /// <summary>Boots as the player does, past the intro, to the main menu.</summary>
    static string Boot(string data = null)
    {
        // With no folder given, every Boot is a first run. The returned text is the screen dump
        // right after boot, which callers search.
        Play.Start("AppController", data ?? NewFolder());
        return Play.Do("show");
    }

    /// <summary>Boots and answers the first-run privacy question.</summary>
    static void MainMenu()
    {
        Boot();
        // Button1 is the privacy answer that leaves the opt-out at 0. Skipping it leaves the
        // dialog covering the main menu.
        Play.Do("click " + Dialog + "Button1", "wait 1");
    }

    /// <summary>
    /// This uses activeSelf, not activeInHierarchy, so a menu hidden only through a parent still
    /// counts as shown.
    /// </summary>
    static bool Shown(string menu) => Play.Find("MenuCanvas/" + menu).activeSelf;
    static string Text(string path) => Play.Find(path).GetComponent<Text>().text;
    static bool On(string toggle) => Play.Find(Opt + toggle).GetComponent<Toggle>().isOn;

    [Fact]
    public void BootShowsTheMainMenuWithItsVersionAndAsksAboutPrivacyOnlyOnTheFirstRun()
    {
        string data = NewFolder();
        string shown = Boot(data);
        Assert.Contains("MenuCanvas/MainMenu/NewGame: [button] PLAY", shown);
        Assert.Contains("MenuCanvas/Version: V" + Scenes.Version, shown);
        Assert.Contains(Dialog + "Title: Privacy Options", shown);
        // The boot must log an APP_BOOT analytics event whose environment field is prod.
        Assert.Contains(Runtime.LogLines, l => l.StartsWith("[AnalyticsManager] APP_BOOT Event") && l.Contains("\"environment\":\"prod\""));   // a player's build
        Play.Do("click " + Dialog + "Button0", "wait 1");   // NO: opted out
        // A default of −1 tells a key that was never written apart from a stored 0.
        Assert.Equal(1, PlayerPrefs.GetInt("amplitudeOptOut", -1));
        Assert.DoesNotContain("Privacy Options", Play.Do("show"));

        // A second boot on the same folder keeps the earlier answer, so the question is not asked
        // again.
        shown = Boot(data);
        Assert.Contains("MenuCanvas/MainMenu/NewGame: [button] PLAY", shown);
        Assert.DoesNotContain("Privacy Options", shown);

        // The options' privacy button asks again, and the new answer is kept.
        Play.Do("click MenuCanvas/MainMenu/Options", "wait 1", "click " + Opt + "Privacy", "wait 1");
        Assert.Contains(Dialog + "Title: Privacy Options", Play.Do("show"));
        Play.Do("click " + Dialog + "Button1", "wait 1");
        Assert.Equal(0, PlayerPrefs.GetInt("amplitudeOptOut", -1));
    }

    [Fact]
    public void AMenuButtonShowsItsMenuAndEscapeGoesBackToThePreviousOne()
    {
        MainMenu();
        Play.Do("click MenuCanvas/MainMenu/Extras", "wait 1");
        Assert.True(Shown("Extras"));
        Assert.False(Shown("MainMenu"));
        Play.Do("click MenuCanvas/Extras/Credits", "wait 1");
        Assert.Contains("MenuCanvas/Credits/Title: CREDITS", Play.Do("show"));
        Assert.False(Shown("Extras"));

        // Escape returns to the menu that was shown before Credits, not straight to the main menu.
        Play.Do("key Escape", "wait 1");
        Assert.True(Shown("Extras"));
        Assert.False(Shown("Credits"));
        Play.Do("click MenuCanvas/Extras/Back", "wait 1");
        Assert.True(Shown("MainMenu"));
        Assert.False(Shown("Extras"));
    }

    [Fact]
    public void EachOptionIsKeptAcrossRuns()
    {
        string data = NewFolder();
        Boot(data);
        Play.Do("click MenuCanvas/MainMenu/Options", "wait 1");
        // In a fresh folder, all four toggles start off.
        Assert.False(On("AutoSkipCombat") || On("DisableAnimation") || On("StaticCamera") || On("LowQuality"));
        Play.Do("select " + Opt + "Sound 0.3", "select " + Opt + "Music 0.2",
            "click " + Opt + "AutoSkipCombat", "click " + Opt + "DisableAnimation",
            "click " + Opt + "StaticCamera", "click " + Opt + "LowQuality", "click " + Opt + "Back", "wait 1");
        Assert.True(Shown("MainMenu"));
        // The chosen slider values must reach SoundManager unchanged once Back leaves the options.
        Assert.Equal(0.3f, SoundManager.LinearAudioVolume);
        Assert.Equal(0.2f, SoundManager.LinearMusicVolume);

        // Rebooting on the same folder shows whether every option was written to disk and read
        // back.
        Boot(data);
        Assert.Equal(30, Application.targetFrameRate);   // low quality runs at 30 frames a second
        Play.Do("click MenuCanvas/MainMenu/Options", "wait 1");
        Assert.True(On("AutoSkipCombat") && On("DisableAnimation") && On("StaticCamera") && On("LowQuality"));
        Assert.False(Play.Find(Opt + "HoverZoom").activeSelf);   // the screen hides hover zoom
        Assert.Contains(Opt + "Sound: [slider 0.3]", Play.Do("show"));
        Assert.Equal(0.2f, Play.Find(Opt + "Music").GetComponent<Slider>().value);
        Assert.True(Options.autoSkipCombat && Options.disableAnimation && Options.staticCameraMode && Options.lowQuality);
    }

    [Fact]
    public void TheCallsignDialogRefusesAnEmptyTooLongOrImproperNameAndKeepsAValidOne()
    {
        MainMenu();
        Play.Do("click MenuCanvas/MainMenu/Options", "wait 1", "click " + Opt + "Change", "wait 0.5");
        Assert.Equal("NONE", Text(Opt + "Callsign"));

        Play.Do("type " + NameDialog + "Name ", "click " + NameDialog + "OK");
        Assert.Equal("YOUR CALLSIGN CANNOT BE BLANK", Text(NameDialog + "SubTitle"));
        // The field cuts the typed name to 16 characters rather than refusing it.
        Play.Do("type " + NameDialog + "Name Commander Ambersmith");   // the field takes 16 characters at most
        Assert.Equal("Commander Ambers", Play.Find(NameDialog + "Name").GetComponent<InputField>().text);
        Play.Do("type " + NameDialog + "Name Sh1thead", "click " + NameDialog + "OK");
        Assert.Equal("THAT WORD IS IMPROPER, TRY AGAIN.", Text(NameDialog + "SubTitle"));
        Play.Do("type " + NameDialog + "Name Ace-7!", "click " + NameDialog + "OK");   // marks are dropped first
        // After the first OK on the name with marks, nothing is stored yet. Only the next click
        // stores the stripped name.
        Assert.Equal("", PlayerPrefs.GetString("callsign"));
        Play.Do("click " + NameDialog + "OK", "wait 1");

        // A valid name lands in three places: PlayerPrefs, the Photon player name and the options
        // label. The dialog is also destroyed.
        Assert.Equal("Ace7", PlayerPrefs.GetString("callsign"));
        Assert.Equal("Ace7", PhotonNetwork.playerName);
        Assert.Equal("Ace7", Text(Opt + "Callsign"));
        Assert.Null(Play.Find("MenuCanvas/NameSelectionDialog(Clone)"));
    }

    [Fact]
    public void CreditsOpenScrolledToTheTop()
    {
        MainMenu();
        Play.Do("click MenuCanvas/MainMenu/Extras", "wait 1", "click MenuCanvas/Extras/Credits", "wait 1");
        ScrollRect scroll = Play.Find("MenuCanvas/Credits/Scroll").GetComponent<ScrollRect>();
        scroll.verticalNormalizedPosition = 0;   // read to the bottom
        Play.Do("key Escape", "wait 1", "click MenuCanvas/Extras/Credits", "wait 1");
        // Reopening Credits resets the scroll to 1, the top, even though it was left at the
        // bottom.
        Assert.Equal(1, scroll.verticalNormalizedPosition);
    }

    [Fact]
    public void ExtrasAndLogoLinksLogTheirAddress()
    {
        MainMenu();
        Play.Do("click MenuCanvas/PublisherLogo", "click MenuCanvas/MainMenu/NordadexLogo",
            "click MenuCanvas/MainMenu/Extras", "wait 1", "click MenuCanvas/Extras/Rulebook", "click MenuCanvas/Extras/Support");
        // Only OpenURL lines are compared, in click order, and Support is checked by its own log
        // line.
        Assert.Equal(new[] { "OpenURL http://www.publisher.example", "OpenURL http://www.distributor.example", "OpenURL http://publisher.example/rules" },
            Runtime.LogLines.Where(l => l.StartsWith("OpenURL")));
        Assert.Contains(Runtime.LogLines, l => l.StartsWith("Support: feedback requested"));
    }

    [Fact]
    public void EscapeOnTheMainMenuAsksOnceAndOnlyConfirmQuits()
    {
        MainMenu();
        // Two Escape presses in a row must raise only one WARNING dialog.
        Play.Do("key Escape", "wait 0.5", "key Escape", "wait 0.5");
        Assert.Single(Play.Do("show").Split('\n'), l => l == Dialog + "Title: WARNING");
        Play.Do("click " + Dialog + "Button0", "wait 1");   // CANCEL
        // Cancel closes the warning without requesting a quit.
        Assert.False(Runtime.QuitRequested);
        Assert.DoesNotContain("WARNING", Play.Do("show"));

        Play.Do("key Escape", "wait 0.5", "click " + Dialog + "Button1");   // CONFIRM
        Assert.True(Runtime.QuitRequested);
    }
}
