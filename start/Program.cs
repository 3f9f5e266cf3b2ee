// The start: the Unity player's part. `dotnet run --project start -- [scene] [--data <folder>]` builds the
// first scene (AppController unless named), then reads one input command a line from standard input
// (see README.md) until `quit` or the end of input. Logs go to standard error.
using System;
using UnityEngine;
using UnityEngine.Host;

public static class Program
{
    public static int Main(string[] args)
    {
        string scene = "AppController";
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data" && i + 1 < args.Length) Application.persistentDataPath = args[++i];
            else scene = args[i];
        }
        Runtime.LogSink = line => Console.Error.WriteLine(line);
        Scenes.Register();
        if (!Runtime.SceneBuilders.ContainsKey(scene))
        {
            Console.Error.WriteLine("no scene " + scene + "; scenes: " + string.Join(", ", Runtime.SceneBuilders.Keys));
            return 2;
        }
        Scenes.Boot(scene);
        string line;
        while (!Runtime.QuitRequested && (line = Console.ReadLine()) != null)
        {
            string output = Commands.Execute(line);
            if (output.Length > 0) Console.Out.Write(output.EndsWith("\n") ? output : output + "\n");
        }
        return 0;
    }
}
