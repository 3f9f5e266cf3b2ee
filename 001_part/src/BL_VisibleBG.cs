/*
 * Each click on this object's collider shows or hides the BG object. myCheck starts true, so the
 * first click hides BG.
 */
using UnityEngine;

[System.Serializable]
public class BL_VisibleBG : MonoBehaviour
{
    public bool myCheck = true;

    public GameObject BG;

    public bool OnMouseDown()
    {
        if (myCheck == true)
        {
            BG.SetActive(false);
            myCheck = false;
            return myCheck;
        }
        else
        {
            if (myCheck == false)
            {
                BG.SetActive(true);
                myCheck = true;
            }
            return myCheck;
        }
    }
}
