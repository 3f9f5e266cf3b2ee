/*
 * Serializable holder for one x value and a z range from minZ to maxZ.
 */
using UnityEngine;

[System.Serializable]
public class CameraBounds {

    public float x;
    public float maxZ;
    public float minZ;

}
