/*
 * Draws a demo panel of twelve small buttons with no text. Each button spawns its assigned slash
 * effect prefab at one fixed point near the origin and makes the zombie play its attack clip, then
 * go back to idle. OnGUI is called for every GUI event, so the skin is set again and all buttons
 * are drawn each time. A button's branch runs only on the event where its click lands. Button
 * names are kept only as tooltips, and the label at the bottom shows them.
 */
using UnityEngine;

[System.Serializable]
public class SampleSceneGUI : MonoBehaviour 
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
    public GameObject effect12;

    /// <summary>
    /// The zombie needs an Animation component with clips named attack and idle, because every
    /// button plays both.
    /// </summary>
    public GameObject zombie;

    public void OnGUI()
    {
        GUI.skin = mySkin;

        GUI.Label(new Rect(70, 10, 100, 20), "FT Slasher");

        // The button text is empty and the name is kept only as the tooltip. Buttons are 20 px
        // squares set 30 px apart, with seven per row.
        if (GUI.Button(new Rect(10, 40, 20, 20), new GUIContent(string.Empty, "Slash01")))
        {
            // All twelve effects spawn at this same spot, 1.2 up and 1.4 toward negative z, with
            // no rotation.
            Object.Instantiate(effect01, new Vector3(0, 1.2f, -1.4f), Quaternion.Euler(0, 0, 0));
            // Play starts attack at once. PlayQueued then lines up idle to begin after attack
            // ends, so the zombie settles back after every slash.
            zombie.GetComponent<Animation>().Play("attack");
            zombie.GetComponent<Animation>().PlayQueued("idle");
        }

        if (GUI.Button(new Rect(40, 40, 20, 20), new GUIContent(string.Empty, "Slash02")))
        {
            Object.Instantiate(effect02, new Vector3(0, 1.2f, -1.4f), Quaternion.Euler(0, 0, 0));
            zombie.GetComponent<Animation>().Play("attack");
            zombie.GetComponent<Animation>().PlayQueued("idle");
        }

        if (GUI.Button(new Rect(70, 40, 20, 20), new GUIContent(string.Empty, "Slash03")))
        {
            Object.Instantiate(effect03, new Vector3(0, 1.2f, -1.4f), Quaternion.Euler(0, 0, 0));
            zombie.GetComponent<Animation>().Play("attack");
            zombie.GetComponent<Animation>().PlayQueued("idle");
        }

        if (GUI.Button(new Rect(100, 40, 20, 20), new GUIContent(string.Empty, "Slash04")))
        {
            Object.Instantiate(effect04, new Vector3(0, 1.2f, -1.4f), Quaternion.Euler(0, 0, 0));
            zombie.GetComponent<Animation>().Play("attack");
            zombie.GetComponent<Animation>().PlayQueued("idle");
        }

        if (GUI.Button(new Rect(130, 40, 20, 20), new GUIContent(string.Empty, "Slash05")))
        {
            Object.Instantiate(effect05, new Vector3(0, 1.2f, -1.4f), Quaternion.Euler(0, 0, 0));
            zombie.GetComponent<Animation>().Play("attack");
            zombie.GetComponent<Animation>().PlayQueued("idle");
        }

        if (GUI.Button(new Rect(160, 40, 20, 20), new GUIContent(string.Empty, "Slash06")))
        {
            Object.Instantiate(effect06, new Vector3(0, 1.2f, -1.4f), Quaternion.Euler(0, 0, 0));
            zombie.GetComponent<Animation>().Play("attack");
            zombie.GetComponent<Animation>().PlayQueued("idle");
        }

        if (GUI.Button(new Rect(190, 40, 20, 20), new GUIContent(string.Empty, "Slash07")))
        {
            Object.Instantiate(effect07, new Vector3(0, 1.2f, -1.4f), Quaternion.Euler(0, 0, 0));
            zombie.GetComponent<Animation>().Play("attack");
            zombie.GetComponent<Animation>().PlayQueued("idle");
        }

        // The second row starts at y = 70 and reuses the x columns 10, 40, 70 and so on.
        if (GUI.Button(new Rect(10, 70, 20, 20), new GUIContent(string.Empty, "Slash08")))
        {
            Object.Instantiate(effect08, new Vector3(0, 1.2f, -1.4f), Quaternion.Euler(0, 0, 0));
            zombie.GetComponent<Animation>().Play("attack");
            zombie.GetComponent<Animation>().PlayQueued("idle");
        }

        if (GUI.Button(new Rect(40, 70, 20, 20), new GUIContent(string.Empty, "Slash09")))
        {
            Object.Instantiate(effect09, new Vector3(0, 1.2f, -1.4f), Quaternion.Euler(0, 0, 0));
            zombie.GetComponent<Animation>().Play("attack");
            zombie.GetComponent<Animation>().PlayQueued("idle");
        }

        if (GUI.Button(new Rect(70, 70, 20, 20), new GUIContent(string.Empty, "Slash10")))
        {
            Object.Instantiate(effect10, new Vector3(0, 1.2f, -1.4f), Quaternion.Euler(0, 0, 0));
            zombie.GetComponent<Animation>().Play("attack");
            zombie.GetComponent<Animation>().PlayQueued("idle");
        }

        if (GUI.Button(new Rect(100, 70, 20, 20), new GUIContent(string.Empty, "Slash11")))
        {
            Object.Instantiate(effect11, new Vector3(0, 1.2f, -1.4f), Quaternion.Euler(0, 0, 0));
            zombie.GetComponent<Animation>().Play("attack");
            zombie.GetComponent<Animation>().PlayQueued("idle");
        }

        if (GUI.Button(new Rect(130, 70, 20, 20), new GUIContent(string.Empty, "Slash12")))
        {
            Object.Instantiate(effect12, new Vector3(0, 1.2f, -1.4f), Quaternion.Euler(0, 0, 0));
            zombie.GetComponent<Animation>().Play("attack");
            zombie.GetComponent<Animation>().PlayQueued("idle");
        }

        // This label is drawn after all buttons, so GUI.tooltip already holds the name of the
        // hovered button. It is 300 px wide and sits 30 px above the bottom of the screen.
        GUI.Label(new Rect(10, Screen.height - 30, 300, 20), GUI.tooltip);
    }
}
