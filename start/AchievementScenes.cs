// The achievements: the AchievementManager of the Game scene with its Achievement prefabs (one of each kind,
// with plain ids, titles and counts), and the debug scene "AchievementTester": the tester's panel over such a
// manager, with the SDK root whose analytics an award reports to.
using RentaBex.CrossPromo.Plugin.Manager;
using TorsaNix.Foundation;
using UnityEngine;
using UnityEngine.Host;

public static partial class Scenes
{
    /// <summary>The manager clones these under itself when it wakes (not in the tutorial; only the first one lives).</summary>
    static void Achievements()
    {
        AchievementManager m = Object<AchievementManager>("AchievementManager");
        Ach<DeployHeroicAchievement>(m, 1, "Hero of the Outpost", "Deploy a hero troop.");
        Ach<EquipAchievement>(m, 2, "Fully Equipped", "Give a troop three pieces of equipment.");
        Ach<PlayInstantAchievement>(m, 3, "Quick Hands", "Play three instant items in one round.");
        Ach<NoDamageAchievement>(m, 4, "Not a Scratch", "End a round without base damage.");
        Ach<NoDamageAchievement>(m, 5, "Untouched Outpost", "Win a game without base damage.").wholeGame = true;
        Ach<DifficultyWinAchievement>(m, 6, "Veteran", "Win on Normal or Hard.").difficulty = GameDifficulty.NORMAL;
        Ach<DivisionWinAchievement>(m, 7, "Field Medics", "Win with the Med Bay.").division = CardID.MED_BAY;
        Ach<MultiWinAchievement>(m, 8, "Lone Commander", "Win a game as the only player.").maxPlayers = 1;
        Achievement wins = Ach<Achievement>(m, 9, "Ten Victories", "Win ten games.", 10);
        wins.notification = Notification.VICTORY;
        wins.trackingStat = "Victories";
    }

    static T Ach<T>(AchievementManager m, int id, string title, string description, int toComplete = 1) where T : Achievement
    {
        T a = Prefabs.NewAsset(title).AddComponent<T>();
        a.id = (AchievementID)id;
        a.name = title;
        a.description = description;
        a.toComplete = toComplete;
        a.GPGSAchievementID = "achievement." + id;
        m.achievements.Add(a);
        return a;
    }

    /// <summary>The tester's panel (show, reset, reload; per achievement a slider and Update) over a manager.</summary>
    static void AchievementTester()
    {
        Achievements();
        Object<AchievementTester>("AchievementTester");
        CoreApplication core = Object<CoreApplication>("CoreApplication");
        core.AnalyticsManager = core.gameObject.AddComponent<AnalyticsManager>();
        core.AnalyticsManager.version = new TextAsset { name = "version", m_Text = Version };
    }
}
