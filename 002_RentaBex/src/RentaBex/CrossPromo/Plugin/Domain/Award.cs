/*
 * Serializable award entry with a name and an image URL.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RentaBex.CrossPromo.Plugin.Domain
{
    [System.Serializable]
    public class Award
    {
        public string name;

        public string image_url;
    }
}
