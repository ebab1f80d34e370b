// Stand-in of the Unity engine's modules that the scripts touch: Time, Screen, Input, Debug,
// PlayerPrefs (kept in a file), Camera, audio (a played clip prints its name), renderers and
// physics components (plain data: there is no renderer or physics here), assets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime, time;
    }

    public static class Screen
    {
        /// <summary>
        /// Unity reports the real screen; here these are plain fields starting at 750 by 1334.
        /// </summary>
        public static int width = 750, height = 1334;
    }

    public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

    public static class Input
    {
        internal static bool tapped;
        public static DeviceOrientation deviceOrientation { get; set; } = DeviceOrientation.Portrait;
        public static Vector3 mousePosition { get; set; }
        /// <summary>
        /// Only button 0 is seen here, and only in a frame the host marked as tapped; other buttons
        /// always give false.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && tapped;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class PlayerPrefs
    {
        static string file;
        static Dictionary<string, string> values;

        internal static void Open(string path)
        {
            file = path;
            values = File.Exists(path)
                ? File.ReadAllLines(path).Select(l => l.Split('\t', 2)).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1])
                : new Dictionary<string, string>();
        }

        /// <summary>
        /// Every set rewrites the whole file, where Unity holds changes until PlayerPrefs.Save or
        /// quit.
        /// </summary>
        static void Set(string key, string value)
        {
            values[key] = value;
            File.WriteAllLines(file, values.Select(p => p.Key + "\t" + p.Value));
        }

        public static bool HasKey(string key) => values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value.ToString());
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out string v) ? v : defaultValue;
        public static void SetString(string key, string value) => Set(key, value);
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public static Camera main => World.objects.Where(o => o.tag == "MainCamera" && o.activeInHierarchy && !o.IsTemplate)
            .Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        // An orthographic camera: the screen spans 2 * orthographicSize in height, z is the depth.
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float halfWidth = orthographicSize * Screen.width / Screen.height;
            var local = new Vector3((p.x / Screen.width * 2 - 1) * halfWidth, (p.y / Screen.height * 2 - 1) * orthographicSize, p.z);
            return transform.position + transform.rotation * local;
        }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public class Material : Object
    {
        public Material(string name) { this.name = name; }
    }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip) => Console.WriteLine("[sound] " + clip?.name);
        public void Stop() { }
    }

    public class MeshRenderer : Component
    {
        public Material sharedMaterial;
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
    }

    public class ParticleSystem : Component
    {
        /// <summary>
        /// Does nothing here; Unity starts the system emitting.
        /// </summary>
        public void Play() { }
    }

    public class Collision
    {
        public GameObject gameObject { get; internal set; }
    }
}
