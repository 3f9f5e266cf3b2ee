/*
 * Each click on this object's collider switches the camAnim animation between stopped and playing.
 * myCheck records which state it is in.
 */
using UnityEngine;

[System.Serializable]
public class BL_StopCAM : MonoBehaviour
{
    public bool myCheck = true;

    public Animation camAnim;

    public bool OnMouseDown()
    {
        if (myCheck == true)
        {
            // Stopping rewinds the clip, so the next click plays it again from the start.
            camAnim.GetComponent<Animation>().Stop();
            myCheck = false;
            return myCheck;
        }

        if (myCheck == false)
        {
            camAnim.GetComponent<Animation>().Play();
            myCheck = true;
            return myCheck;
        }

        return false;
    }
}
