using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// The engine is static, as Unity's is: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the example's scene through the host, as a session does.</summary>
static class Game
{
    public const string Start = "click GameManager StartGame\nwait 0.5";
    public const string Miss = "tap 375 100\nwait 0.5";
    public const string Skip = "click GameManager SkipContinue\nwait 4";
    // A run that scores nothing: the first block misses, the continue is skipped.
    public const string EmptyRun = Start + "\n" + Miss + "\n" + Skip;
    public const string NoFrenzy = "WaitUntilTime=999999999999999999";

    static StringWriter output;

    // A fresh world with its own prefs ("Key=Value"), the scene loaded.
    public static void Launch(params string[] prefs)
    {
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");
        File.WriteAllLines(file, prefs.Select(p => p.Replace('=', '\t')));
        output = new StringWriter();
        Console.SetOut(output);
        UnityHost.Reset(file);
        Scene.Load();
    }

    // Plays session lines and returns what they printed.
    public static string Play(params string[] lines)
    {
        int start = output.GetStringBuilder().Length;
        foreach (string line in lines.SelectMany(l => l.Split('\n'))) Session.Run(line);
        return output.ToString().Substring(start);
    }

    // A level: a perfect drop on the current bar, landed and crossed by the car.
    public static string Level(int bar) => $"tap 375 667\ncollide Bridge(Clone) Bar{bar}/Bar\nwait 1.3\ncollide Bridge(Clone) Car\nwait 0.7";
    public static string Levels(int count) => string.Join("\n", Enumerable.Range(0, count).Select(Level));
    public static string Run(int levels) => Start + "\n" + Levels(levels) + "\n" + Miss + "\n" + Skip;

    public static GameObject Find(string name) => GameObject.Find(name);
    // Active or not.
    public static GameObject Any(string name) => UnityHost.Objects.Last(o => o.name == name);
    public static T Get<T>() => UnityHost.Objects.Select(o => o.GetComponent<T>()).First(c => c != null);
    public static int Pref(string key) => PlayerPrefs.GetInt(key);

    // The text a player sees on the object, or null when it is not shown.
    public static string Shown(string name)
    {
        GameObject o = Find(name);
        if (o == null || !Session.Visible(o)) return null;
        return o.GetComponent<Text>()?.text ?? o.GetComponent<TextMeshProUGUI>()?.text;
    }
}
