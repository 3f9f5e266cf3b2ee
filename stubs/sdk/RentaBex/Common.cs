// Stand-in of the publisher SDK's common plugin (see README.md): the API error and network parameters, the
// logger, the image loader (no download here: a blank image on the next frame), and the project's own
// local logic around them (TransitionType, the random manager).
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace RentaBex.Common.Plugin.Domain
{
    public class ApiResponseError : TorsaNix.Web.WebError
    {
        public string error_description;
    }
}

namespace RentaBex.Common.Plugin.Domain.Data
{
    /// <summary>The client's settings for the account and lobby servers.</summary>
    [Serializable]
    public class NetworkParameters
    {
        public string ClientId;
        public string ClientSecret;
        public string GameType;
    }
}

namespace RentaBex.Common.Plugin.Utils
{
    /// <summary>No member is named by any caller (SerializableStateMachine only passes the type on).</summary>
    public enum TransitionType
    {
    }

    public static class AsmoLogger
    {
        public static void Debug(string module, string message)
        {
            UnityEngine.Debug.Log("[" + module + "] " + message);
        }

        public static void Debug(string module, string message, Hashtable data)
        {
            // Keys in order, so the line is the same on every run (a Hashtable's order is not).
            UnityEngine.Debug.Log("[" + module + "] " + message + " " + MiniJSON.Json.Serialize(new SortedList(data, StringComparer.Ordinal)));
        }
    }

    public static class TextureLoader
    {
        /// <summary>Stands in for the download: the image gets a blank picture on the next frame.</summary>
        public static IEnumerator LoadTexture(string url, Image target)
        {
            yield return null;
            if (target)
                target.sprite = Blank();
        }

        internal static Sprite Blank()
        {
            var texture = new Texture2D(4, 4);
            return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero, 100);
        }
    }
}

namespace RentaBex.Common.Plugin.Manager.Random
{
    /// <summary>The generator the SDK's plugins draw from.</summary>
    public static class RandomManager
    {
        public static TorsaNix.Utils.RandomGenerator Generator { get; private set; }

        public static void Init(TorsaNix.Utils.RandomGenerator generator)
        {
            Generator = generator;
        }
    }

    /// <summary>The generator backed by Unity's random state.</summary>
    public class RandomManagerUnity : TorsaNix.Utils.UnityRandomGenerator
    {
    }
}
