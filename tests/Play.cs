// Starts a scene the way the start does, in a fresh engine with its data in a temporary folder, and
// drives it with the start's input commands.
using System.IO;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
    public static void Start(string scene, string dataFolder = null)
    {
        Runtime.Reset();
        Application.persistentDataPath = dataFolder ?? Directory.CreateTempSubdirectory("game-test").FullName;
        Scenes.Register();
        Runtime.Start(scene);
    }

    public static string Do(params string[] commands)
    {
        string output = "";
        foreach (string c in commands) output += Commands.Execute(c);
        return output;
    }

    public static GameObject Find(string path) { return ObjectPath.Resolve(path); }
}
