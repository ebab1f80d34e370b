// Small working stand-ins of the libraries the scripts call that no registry serves:
// I2 Localization (no language sources here: a term reads as itself), UnbiasedTime (the machine's
// clock), Ultimate Mobile's local notifications (kept and printed), Anti-Cheat Toolkit's
// ObscuredInt (holds an int), and Unity Ads (not rebuilt: prints what it shows).
using System;
using System.Collections.Generic;

namespace I2.Loc
{
    public static class ScriptLocalization
    {
        public static string Get(string term) => term;
    }
}

public class UnbiasedTime
{
    public static readonly UnbiasedTime Instance = new UnbiasedTime();
    public DateTime Now() => DateTime.Now;
}

public class UM_NotificationController
{
    public static readonly UM_NotificationController Instance = new UM_NotificationController();
    public readonly List<string> Scheduled = new List<string>();

    public int ScheduleLocalNotification(string title, string message, int seconds)
    {
        Scheduled.Add(title + ": " + message + " (in " + seconds + " s)");
        Console.WriteLine("[notification] " + Scheduled[Scheduled.Count - 1]);
        return Scheduled.Count;
    }

    public void CancelAllLocalNotifications()
    {
        Scheduled.Clear();
        Console.WriteLine("[notification] all cancelled");
    }
}

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public struct ObscuredInt
    {
        readonly int value;
        ObscuredInt(int value) { this.value = value; }
        public static implicit operator ObscuredInt(int value) => new ObscuredInt(value);
        public static implicit operator int(ObscuredInt obscured) => obscured.value;
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        // The stand-in's readiness: ready unless a test says otherwise.
        public static bool ready = true;

        public static bool IsReady() => ready;

        public static void Show() => Console.WriteLine("[ad] interstitial shown");

        public static void Show(string placementId, ShowOptions options)
        {
            Console.WriteLine("[ad] " + placementId + " shown to the end");
            options.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}
