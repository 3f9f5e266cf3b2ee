/*
 * Debug IMGUI panel over the scene's AchievementManager. Its buttons open the platform
 * achievements UI, reset all achievements and reload the first scene. Each achievement gets a row
 * with a progress slider, its fraction done and an Update button. Nothing is drawn when no manager
 * was found at Start, for example when the manager has removed itself in tutorial mode.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AchievementTester : MonoBehaviour
{
    private const float FontSizeMult = 0.04f;

    private AchievementManager manager;
    private Vector2 scrollPos;

    void Start()
    {
        manager = FindObjectOfType<AchievementManager>();
    }

    void OnGUI()
    {
        if (!manager) return;

        // Text scales with screen height, so 4% of 1080 pixels gives size 43.
        GUI.skin.button.fontSize = (int)(FontSizeMult * Screen.height);
        GUI.skin.button.padding = new RectOffset(10, 10, 10, 10);
        GUI.skin.label.fontSize = (int)(FontSizeMult * Screen.height);
        GUI.skin.horizontalSlider.fixedHeight = 30;
        GUI.skin.horizontalSliderThumb.fixedHeight = 30;
        GUI.skin.horizontalSliderThumb.fixedWidth = 30;
        GUI.skin.verticalScrollbar.fixedWidth = 30;
        GUI.skin.verticalScrollbarThumb.fixedWidth = 30;

        GUILayout.BeginVertical(GUILayout.ExpandWidth(true));

        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Show Achievements UI"))
        {
            Social.ShowAchievementsUI();
        }
        GUILayout.Space(5);
        if (GUILayout.Button("Reset Achievements"))
        {
            AchievementManager.ResetAchievements();
        }
        GUILayout.Space(5);
        if (GUILayout.Button("Reload Scene"))
        {
            SceneManager.LoadScene(0);
        }
        GUILayout.EndHorizontal();

        GUILayout.Space(30);

        scrollPos = GUILayout.BeginScrollView(scrollPos, GUILayout.ExpandWidth(true));
        foreach (var a in manager.achievements)
        {
            GUILayout.BeginHorizontal(GUILayout.MinHeight(70));

            GUILayout.Label(string.IsNullOrEmpty(a.name) ? a.id.ToString() : a.name);
            GUILayout.FlexibleSpace();
            GUILayout.Space(5);

            var v = GUILayout.HorizontalSlider(a.progressCount, 0, a.toComplete, GUILayout.MinWidth(200), GUILayout.MinHeight(50));
            if (v != a.progressCount)
            {
                // The slider returns a float and the setter rounds it, so 3.6 out of 10 stores 4.
                a.progressPercent = v / (double)a.toComplete;
            }
            GUILayout.Space(5);
            GUILayout.Label(a.progressPercent.ToString("0.00"));
            GUILayout.Space(5);
            if (GUILayout.Button("Update", GUILayout.ExpandHeight(true)))
            {
                // Sends the row's current progress to the platform and to analytics, whether or
                // not the achievement is complete.
                AchievementManager.Award(a);
            }
            GUILayout.Space(5);
            GUILayout.EndHorizontal();

            GUILayout.Space(10);
        }
        GUILayout.EndScrollView();
        GUILayout.EndVertical();
    }
}
