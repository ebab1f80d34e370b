// Stand-in of the Unity engine's player loop: messages by name, Awake/Start/Update/LateUpdate,
// coroutines, end-of-frame destroys, scene loads, Instantiate, and the host's calls (UnityHost).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DG.Tweening;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class World
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Object> pendingDestroy = new List<Object>();
        internal static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string activeScene, pendingScene;
        internal static bool building;
        internal static int frame;
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name, int arguments)
        {
            if (methods.TryGetValue((type, name, arguments), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == arguments);
            return methods[(type, name, arguments)] = found;
        }

        // Calls a message by name, private or public; a string argument is read as the parameter's type.
        internal static bool Send(MonoBehaviour target, string name, object argument = null)
        {
            MethodInfo method = FindMethod(target.GetType(), name, argument == null ? 0 : 1) ?? FindMethod(target.GetType(), name, 0);
            if (method == null) return false;
            object[] args = null;
            if (method.GetParameters().Length == 1)
            {
                Type type = method.GetParameters()[0].ParameterType;
                args = new[] { argument is string s && type != typeof(string) ? Convert.ChangeType(s, type, System.Globalization.CultureInfo.InvariantCulture) : argument };
            }
            try { method.Invoke(target, args); }
            catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            return true;
        }

        static IEnumerable<GameObject> Tree(GameObject go) => new[] { go }.Concat(go.transform.children.ToList().SelectMany(c => Tree(c.gameObject)));

        internal static void AwakeTree(GameObject go)
        {
            foreach (GameObject o in Tree(go))
                foreach (MonoBehaviour b in o.components.OfType<MonoBehaviour>().ToList())
                    if (!b.awoken && !b.destroyed && o.activeInHierarchy)
                    {
                        b.awoken = true;
                        Send(b, "Awake");
                    }
        }

        internal static void StopTree(GameObject go)
        {
            var owners = new HashSet<Component>(Tree(go).SelectMany(o => o.components));
            foreach (Coroutine c in coroutines.Where(c => owners.Contains(c.owner))) c.done = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            c.steppedFrame = frame;
            while (c.stack.Count > 0 && !c.done)
            {
                IEnumerator top = c.stack.Peek();
                if (!top.MoveNext()) { c.stack.Pop(); continue; }
                if (top.Current is IEnumerator nested) { c.stack.Push(nested); continue; }
                // Any other yielded value, a Coroutine included, resumes on the next frame; Unity
                // waits for a yielded Coroutine to finish first.
                c.resumeAt = top.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
                return;
            }
            c.done = true;
        }

        /// <summary>
        /// Components are copied field by field with MemberwiseClone, so list and array fields are
        /// shared with the original and private fields Unity does not serialize are copied too;
        /// Unity's copy gets its own serialized values.
        /// </summary>
        internal static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = Clone(source, null, map);
            copy.name = source.name + "(Clone)";
            // Fields that point inside the original's hierarchy point at the copy's parts.
            foreach (Component c in map.Values.OfType<Component>())
                for (Type t = c.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (f.GetValue(c) is Object o && map.TryGetValue(o, out Object mapped)) f.SetValue(c, mapped);
            if (!building) AwakeTree(copy);
            return (T)map[original];
        }

        static GameObject Clone(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag, layer = source.layer, active = source.active };
            RectTransform from = (RectTransform)source.transform, to = (RectTransform)go.transform;
            map[source] = go;
            map[from] = to;
            to.SetParent(parent, false);
            to.localPosition = from.localPosition;
            to.localEuler = from.localEuler;
            to.localScale = from.localScale;
            to.sizeDelta = from.sizeDelta;
            foreach (Component c in source.components.Skip(1))
            {
                Component copy = (Component)c.Copy();
                copy.gameObject = go;
                if (copy is MonoBehaviour b) b.awoken = b.started = false;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in from.children.ToList()) Clone(child.gameObject, to, map);
            return go;
        }

        /// <summary>
        /// No OnDestroy or OnDisable message is sent here; Unity calls them on each destroyed
        /// behaviour.
        /// </summary>
        static void DestroyNow(Object target)
        {
            if (target is Component c)
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                return;
            }
            var go = (GameObject)target;
            foreach (GameObject o in Tree(go))
            {
                o.destroyed = true;
                o.components.ForEach(x => x.destroyed = true);
                objects.Remove(o);
            }
            go.transform.parent?.children.Remove(go.transform);
        }

        internal static void Load(string name)
        {
            foreach (GameObject o in objects.Where(o => o.transform.parent == null && !o.kept).ToList()) DestroyNow(o);
            activeScene = name;
            building = true;
            try { scenes[name](); }
            finally { building = false; }
            foreach (GameObject o in objects.Where(o => o.transform.parent == null && !o.IsTemplate).ToList()) AwakeTree(o);
        }

        static List<MonoBehaviour> Behaviours() => objects.Where(o => o.activeInHierarchy && !o.IsTemplate)
            .SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour b in Behaviours())
                if (b.started && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Send(b, message);
        }

        /// <summary>
        /// Each frame sends only Start, Update and LateUpdate; FixedUpdate, OnEnable, OnDisable and
        /// the other engine messages never arrive here.
        /// </summary>
        internal static void Frame()
        {
            frame++;
            Time.deltaTime = UnityHost.FrameSeconds;
            Time.time += UnityHost.FrameSeconds;
            foreach (MonoBehaviour b in Behaviours())
                if (b.awoken && !b.started && b.enabled && !b.destroyed)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            Broadcast("Update");
            foreach (Coroutine c in coroutines.ToList())
                if (!c.done && c.steppedFrame != frame && !c.owner.destroyed && Time.time >= c.resumeAt) Step(c);
            coroutines.RemoveAll(c => c.done || c.owner.destroyed);
            DOTween.Tick(Time.deltaTime);
            Broadcast("LateUpdate");
            foreach (Object o in pendingDestroy.ToList()) DestroyNow(o);
            pendingDestroy.Clear();
            Input.tapped = false;
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                Load(name);
            }
        }
    }

    /// <summary>The host's part: scenes, frames, taps, contacts, and a fresh world for tests.</summary>
    public static class UnityHost
    {
        public const float FrameSeconds = 1f / 60f;

        public static void Reset(string prefsFile)
        {
            foreach (GameObject o in World.objects)
            {
                o.destroyed = true;
                o.components.ForEach(c => c.destroyed = true);
            }
            World.objects.Clear();
            World.coroutines.Clear();
            World.pendingDestroy.Clear();
            World.scenes.Clear();
            World.activeScene = World.pendingScene = null;
            World.frame = 0;
            Time.time = 0;
            Screen.width = 750;
            Screen.height = 1334;
            Input.deviceOrientation = DeviceOrientation.Portrait;
            Input.tapped = false;
            Random.InitState(1);
            DOTween.Clear();
            PlayerPrefs.Open(prefsFile);
            Advertisements.Advertisement.ready = true;
            UM_NotificationController.Instance.Scheduled.Clear();
        }

        public static void RegisterScene(string name, Action build) { World.scenes[name] = build; }
        public static void LoadScene(string name) { World.Load(name); }
        public static void MakePrefab(GameObject template) { template.isPrefab = true; }

        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / FrameSeconds); i++) World.Frame();
        }

        // A tap at a screen point: the mouse button is down for one frame.
        public static void Tap(float x, float y)
        {
            Input.mousePosition = new Vector3(x, y, 0);
            Input.tapped = true;
            World.Frame();
        }

        // What physics would send to both objects when a contact begins or ends.
        public static void Contact(GameObject a, GameObject b, bool begun)
        {
            string message = begun ? "OnCollisionEnter" : "OnCollisionExit";
            foreach (MonoBehaviour m in a.components.OfType<MonoBehaviour>().ToList()) World.Send(m, message, new Collision { gameObject = b });
            foreach (MonoBehaviour m in b.components.OfType<MonoBehaviour>().ToList()) World.Send(m, message, new Collision { gameObject = a });
        }

        public static IEnumerable<GameObject> Objects => World.objects.Where(o => !o.IsTemplate).ToList();
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = World.activeScene };
        // As in the engine, the load happens at the end of the frame.
        public static void LoadScene(string sceneName) { World.pendingScene = sceneName; }
    }
}
