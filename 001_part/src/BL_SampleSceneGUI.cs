/*
 * Draws a demo panel of eleven small buttons with no text. Each button spawns its assigned effect
 * prefab with no rotation at a fixed height above the world origin. OnGUI runs for every GUI
 * event, so the skin is set again and every button is redrawn each time. A button's branch runs
 * only on the event where its click lands. Each button's name is stored only as its tooltip, and
 * the label at the bottom shows it.
 */
using UnityEngine;

[System.Serializable]
public class BL_SampleSceneGUI : MonoBehaviour
{
    public GUISkin mySkin;

    public GameObject effect01;
    public GameObject effect02;
    public GameObject effect03;
    public GameObject effect04;
    public GameObject effect05;
    public GameObject effect06;
    public GameObject effect07;
    public GameObject effect08;
    public GameObject effect09;
    public GameObject effect10;
    public GameObject effect11;

    public void OnGUI()
    {
        GUI.skin = mySkin;

        GUI.Label(new Rect(70, 10, 200, 30), "FT_BloodEffect_Vol01");

        // The button text is empty and the name goes only into the tooltip. Buttons are 20 px
        // squares set 30 px apart, with seven in the first row.
        if (GUI.Button(new Rect(10, 40, 20, 20), new GUIContent(string.Empty, "Blood_Explosion")))
            Object.Instantiate(effect01, new Vector3(0, 1.1f, 0), Quaternion.Euler(0, 0, 0));

        if (GUI.Button(new Rect(40, 40, 20, 20), new GUIContent(string.Empty, "Blood_FallDown")))
            Object.Instantiate(effect02, new Vector3(0, 2.1f, 0), Quaternion.Euler(0, 0, 0));

        if (GUI.Button(new Rect(70, 40, 20, 20), new GUIContent(string.Empty, "Blood_Myst_Cone")))
            Object.Instantiate(effect03, new Vector3(0, 1.5f, 0), Quaternion.Euler(0, 0, 0));

        if (GUI.Button(new Rect(100, 40, 20, 20), new GUIContent(string.Empty, "Blood_Myst_Sphere")))
            Object.Instantiate(effect04, new Vector3(0, 1.5f, 0), Quaternion.Euler(0, 0, 0));

        // This effect spawns at ground level, y = 0, while the others spawn higher.
        if (GUI.Button(new Rect(130, 40, 20, 20), new GUIContent(string.Empty, "Blood_Object")))
            Object.Instantiate(effect05, new Vector3(0, 0, 0), Quaternion.Euler(0, 0, 0));

        if (GUI.Button(new Rect(160, 40, 20, 20), new GUIContent(string.Empty, "Blood_Splash_Cone")))
            Object.Instantiate(effect06, new Vector3(0, 1.5f, 0), Quaternion.Euler(0, 0, 0));
				
        if (GUI.Button(new Rect(190, 40, 20, 20), new GUIContent(string.Empty, "Blood_Splash_Sphere")))
            Object.Instantiate(effect07, new Vector3(0, 1.5f, 0), Quaternion.Euler(0, 0, 0));
				
        // The second row starts at y = 70 and reuses the x columns of the first row.
        if (GUI.Button(new Rect(10, 70, 20, 20), new GUIContent(string.Empty, "Blood_Splash01")))
            Object.Instantiate(effect08, new Vector3(0, 1.5f, 0), Quaternion.Euler(0, 0, 0));
				
        if (GUI.Button(new Rect(40, 70, 20, 20), new GUIContent(string.Empty, "Blood_Splash02")))
            Object.Instantiate(effect09, new Vector3(0, 1.5f, 0), Quaternion.Euler(0, 0, 0));

        if (GUI.Button(new Rect(70, 70, 20, 20), new GUIContent(string.Empty, "Blood_Splash03")))
            Object.Instantiate(effect10, new Vector3(0, 1.5f, 0), Quaternion.Euler(0, 0, 0));
				
        // The last button spawns its effect lower than the others, at y = 0.5.
        if (GUI.Button(new Rect(100, 70, 20, 20), new GUIContent(string.Empty, "Blood_Splash04")))
            Object.Instantiate(effect11, new Vector3(0, 0.5f, 0), Quaternion.Euler(0, 0, 0));

        // This label is drawn after every button, so GUI.tooltip already holds the name of the
        // hovered button. It sits 30 px above the bottom of the screen.
        GUI.Label(new Rect(10, Screen.height - 30, 200, 30), GUI.tooltip);
    }
}
