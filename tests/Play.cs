// Starts a scene the way the start does, in a fresh engine and a fresh game (its statics as a new
// process has them) with its data in a temporary folder, and drives it with the start's input commands.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
    public static void Start(string scene, string dataFolder = null)
    {
        Runtime.Reset();
        ResetStatics();
        Application.persistentDataPath = dataFolder ?? Directory.CreateTempSubdirectory("game-test").FullName;
        Scenes.Register();
        Scenes.Boot(scene);
    }

    public static string Do(params string[] commands)
    {
        string output = "";
        foreach (string c in commands) output += Commands.Execute(c);
        return output;
    }

    static Dictionary<FieldInfo, (object value, object[] items)> firstValues;

    /// <summary>The game's static fields back to the values (and collections to the contents) they had before the first game ran.</summary>
    static void ResetStatics()
    {
        const BindingFlags statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        firstValues ??= typeof(Scenes).Assembly.GetReferencedAssemblies().Where(a => a.Name == "Assembly-CSharp")
            .SelectMany(a => Assembly.Load(a).GetTypes()).Where(t => !t.ContainsGenericParameters && !t.Name.Contains("<"))
            .SelectMany(t => t.GetFields(statics)).Where(f => !f.IsLiteral)
            .ToDictionary(f => f, f => { object v = f.GetValue(null); return (v, v is ICollection c && !(v is Array) ? c.Cast<object>().ToArray() : null); });
        foreach (var pair in firstValues)
        {
            (object value, object[] items) = pair.Value;
            if (!pair.Key.IsInitOnly) pair.Key.SetValue(null, value);
            if (value is IList list && !list.IsFixedSize) { list.Clear(); foreach (object item in items) list.Add(item); }
            else if (value is IDictionary map) { map.Clear(); foreach (DictionaryEntry e in items.Cast<DictionaryEntry>()) map.Add(e.Key, e.Value); }
        }
    }

    public static GameObject Find(string path) { return ObjectPath.Resolve(path); }
}
