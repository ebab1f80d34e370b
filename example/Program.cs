/*
 * Runs the game without a screen, driven by a script of text commands, one per line. It resets the
 * host with a player-prefs path, taken from PLAYERPREFS_FILE or else playerprefs.txt. It then
 * builds and loads the scene and feeds each line of the file named by the first argument, or of
 * standard input, to Run. Run echoes every command after a "> " before acting on it, so the output
 * reads as a transcript. Each command either advances time, sends a tap, a message or a contact
 * between two named objects, sets the device orientation, or prints the text of every visible
 * object.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part: loads the scene, then plays a session, one command a line (see README.md).
/// </summary>
public static class Session
{
    public static int Main(string[] args)
    {
        UnityHost.Reset(Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "playerprefs.txt");
        Scene.Load();
        // The using block disposes whichever reader was chosen, standard input included, once the
        // last line has been read.
        using (TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In)
        {
            string line;
            while ((line = input.ReadLine()) != null)
            {
                Run(line);
            }
        }
        return 0;
    }

    /// <summary>
    /// The invariant culture makes "0.5" parse with a dot on any machine. A malformed number
    /// throws, and nothing in Run or Main catches it, so the whole session ends there.
    /// </summary>
    static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    static GameObject Find(string name)
    {
        GameObject found = GameObject.Find(name);
        // A missing object is reported rather than thrown on. The callers test for null and skip
        // the command.
        if (found == null) Console.WriteLine("no active object named " + name);
        return found;
    }

    public static void Run(string line)
    {
        // Runs of spaces collapse, so the echo below shows the words singly spaced. A command
        // given too few words throws IndexOutOfRangeException at its words[n].
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#")) return;
        Console.WriteLine("> " + string.Join(" ", words));
        switch (words[0])
        {
            case "wait":
                UnityHost.Run(Number(words[1]));
                break;
            case "tap":
                UnityHost.Tap(Number(words[1]), Number(words[2]));
                break;
            case "click":
                // words[2] names the method to send. The optional fourth word goes along as a
                // string argument, or null when absent.
                Find(words[1])?.SendMessage(words[2], words.Length > 3 ? words[3] : null);
                break;
            case "collide":
            case "leave":
                GameObject a = Find(words[1]), b = Find(words[2]);
                // The flag is true for collide and false for leave. Both names must resolve, or
                // nothing is sent.
                if (a != null && b != null) UnityHost.Contact(a, b, words[0] == "collide");
                break;
            case "orient":
                // Enum.TryParse is case-sensitive here and also accepts a bare integer string,
                // even one matching no named orientation.
                if (Enum.TryParse(words[1], out DeviceOrientation orientation)) Input.deviceOrientation = orientation;
                else Console.WriteLine("unknown orientation: " + words[1]);
                break;
            case "show":
                foreach (GameObject o in UnityHost.Objects.Where(Visible))
                {
                    // A legacy Text wins over a TextMeshProUGUI on the same object. Objects whose
                    // text is null or empty print nothing.
                    string text = o.GetComponent<Text>()?.text ?? o.GetComponent<TextMeshProUGUI>()?.text;
                    if (!string.IsNullOrEmpty(text)) Console.WriteLine("  " + o.name + ": " + text);
                }
                break;
            default:
                Console.WriteLine("unknown command: " + words[0]);
                break;
        }
    }

    // What a player sees: active, not scaled flat, not faded out.
    public static bool Visible(GameObject o) => o.activeInHierarchy && o.transform.lossyScale.x != 0 && o.transform.lossyScale.y != 0
        && (o.GetComponent<Graphic>() == null || o.GetComponent<Graphic>().color.a > 0);
}
