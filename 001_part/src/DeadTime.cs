/*
 * Destroys this GameObject after deadTime seconds, counted from Awake.
 */
using UnityEngine;

[System.Serializable]
public class DeadTime : MonoBehaviour
{
    public float deadTime;

    public void Awake()
    {
        Object.Destroy(gameObject, deadTime);
    }
}
