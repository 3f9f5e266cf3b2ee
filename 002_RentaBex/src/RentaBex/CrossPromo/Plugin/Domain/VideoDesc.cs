/*
 * Holds the URL of one video, set at construction.
 */
using UnityEngine;

namespace RentaBex.CrossPromo.Plugin.Domain
{
    public class VideoDesc
    {
        public string VideoUrl;
        public VideoDesc(string url)
        {
            VideoUrl = url;

        }
    }
}
