// Stand-in for the Unity engine, which can't be had here: only the members that the game's scripts
// call, and the frame step (Engine) that the start in example/ drives. No physics, rendering or
// sound output.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Only a null reference counts as false here; Unity also treats a destroyed object as
        /// false.
        /// </summary>
        public static implicit operator bool(Object o) { return (object)o != null; }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? ((Component)target).gameObject;
            go.persistent = true;
        }

        // A copy of the object and its scripts, at the given place and at the root.
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Component
        {
            // The rotation argument is ignored and child objects are not copied, while Unity
            // applies the rotation and copies the whole hierarchy.
            var from = original.gameObject;
            var copy = new GameObject(from.name + "(Clone)") { tag = from.tag };
            copy.transform.position = position;
            foreach (var c in from.components.Skip(1))
            {
                var clone = (Component)c.MemberwiseClone();
                clone.gameObject = copy;
                copy.Add(clone);
            }
            return copy.GetComponent<T>();
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        internal bool persistent;
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// This only sets the flag; Unity also calls OnEnable or OnDisable on the object's scripts.
        /// </summary>
        public void SetActive(bool value) { activeSelf = value; }

        /// <summary>
        /// Unity calls a new script's Awake at once on an active object; here Awake and Start wait
        /// for the next Engine.Step.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            return (T)Add(new T { gameObject = this });
        }

        internal Component Add(Component c)
        {
            components.Add(c);
            if (c is MonoBehaviour b) Engine.pending.Add(b);
            return c;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

        /// <summary>
        /// Inactive children are searched too, unlike Unity's default, which skips inactive
        /// objects.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            var own = GetComponent<T>();
            if (own != null) return own;
            return transform.children.Select(t => t.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
        }

        // The engine's own call: reaches that method on the object's scripts.
        public void SendMessage(string methodName, object value = null)
        {
            // A name that no script has is ignored silently, while Unity's default logs an error
            // for a message with no receiver.
            foreach (var b in components.OfType<MonoBehaviour>().ToList())
                Engine.Call(b, methodName, value);
        }

        public static GameObject Find(string name)
        {
            return Engine.objects.FirstOrDefault(o => o.activeInHierarchy && o.name == name);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return Engine.objects.FirstOrDefault(o => o.activeInHierarchy && o.tag == tag);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public void StartCoroutine(IEnumerator routine) { Engine.Advance(this, routine); }

        public void Invoke(string methodName, float time)
        {
            Engine.invokes.Add((this, methodName, Time.time + time));
        }
    }

    public class Transform : Component
    {
        /// <summary>
        /// This is a plain field, so moving a parent leaves a child's position as it is, unlike
        /// Unity, where children move with their parent.
        /// </summary>
        public Vector3 position;
        public Vector3 eulerAngles;
        public Transform parent { get; private set; }
        internal readonly List<Transform> children = new List<Transform>();

        public void SetParent(Transform p)
        {
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
        }

        /// <summary>
        /// Adds to each Euler angle separately, wrapped to 0..360; Unity composes a local-space
        /// rotation, which matches this only in simple cases such as a turn about Y alone.
        /// </summary>
        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            eulerAngles = new Vector3(Mathf.Repeat(eulerAngles.x + xAngle, 360), Mathf.Repeat(eulerAngles.y + yAngle, 360),
                Mathf.Repeat(eulerAngles.z + zAngle, 360));
        }

        public void LookAt(Transform target)
        {
            var d = target.position - position;
            float flat = (float)Math.Sqrt(d.x * d.x + d.z * d.z);
            eulerAngles = new Vector3(Mathf.Repeat(-Mathf.Atan2Deg(d.y, flat), 360), Mathf.Repeat(Mathf.Atan2Deg(d.x, d.z), 360), 0);
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }

        public static Vector3 forward { get { return new Vector3(0, 0, 1); } }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }

        public override string ToString()
        {
            return FormattableString.Invariant($"({x:0.0#}, {y:0.0#}, {z:0.0#})");
        }
    }

    // Keeps the Euler angles it was made from; turns a vector around Z, then X, then Y, as the
    // engine does.
    public struct Quaternion
    {
        private Vector3 euler;

        public static Quaternion identity { get { return default(Quaternion); } }

        public static Quaternion Euler(float x, float y, float z) { return new Quaternion { euler = new Vector3(x, y, z) }; }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            double z = q.euler.z * Math.PI / 180, x = q.euler.x * Math.PI / 180, y = q.euler.y * Math.PI / 180;
            v = new Vector3((float)(v.x * Math.Cos(z) - v.y * Math.Sin(z)), (float)(v.x * Math.Sin(z) + v.y * Math.Cos(z)), v.z);
            v = new Vector3(v.x, (float)(v.y * Math.Cos(x) - v.z * Math.Sin(x)), (float)(v.y * Math.Sin(x) + v.z * Math.Cos(x)));
            return new Vector3((float)(v.x * Math.Cos(y) + v.z * Math.Sin(y)), v.y, (float)(-v.x * Math.Sin(y) + v.z * Math.Cos(y)));
        }
    }

    public static class Mathf
    {
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Math.Clamp(t, 0, 1); }

        public static float LerpAngle(float a, float b, float t)
        {
            float delta = Repeat(b - a, 360);
            if (delta > 180) delta -= 360;
            return a + delta * Math.Clamp(t, 0, 1);
        }

        internal static float Repeat(float t, float length) { return t - (float)Math.Floor(t / length) * length; }

        internal static float Atan2Deg(float y, float x) { return (float)(Math.Atan2(y, x) * 180 / Math.PI); }
    }

    public static class Time
    {
        /// <summary>
        /// Fixed at 0.05, so every frame is one twentieth of a second; in Unity deltaTime varies
        /// with the frame rate.
        /// </summary>
        public static float deltaTime { get { return 0.05f; } }
        public static float time { get; internal set; }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

        public override string ToString()
        {
            return FormattableString.Invariant($"(x:{x:0.##}, y:{y:0.##}, width:{width:0.##}, height:{height:0.##})");
        }
    }

    public struct Color
    {
        public float r, g, b;
        public static Color white { get { return new Color { r = 1, g = 1, b = 1 }; } }
        public static Color red { get { return new Color { r = 1 }; } }
    }

    public enum TextAnchor { MiddleCenter }

    public class GUIStyleState
    {
        public Color textColor;
        public Texture2D background;
    }

    public class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }

    public static class GUI
    {
        // True in the frame in which the start taps a point inside the button.
        public static bool Button(Rect position, string text, GUIStyle style)
        {
            Engine.Drawn.Add("button " + position + " \"" + text + "\"");
            var tap = Engine.tap;
            return tap.HasValue && tap.Value.x >= position.x && tap.Value.x < position.x + position.width
                && tap.Value.y >= position.y && tap.Value.y < position.y + position.height;
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            Engine.Drawn.Add("label " + position + " \"" + text + "\"");
        }
    }

    public class Texture : Object { }

    public class Texture2D : Texture { }

    // Reads the file at its path at once; a file that is there gives a texture.
    public class WWW : IDisposable
    {
        private readonly byte[] bytes;

        /// <summary>
        /// Reads a local file path at once, and any existing file gives an empty texture; Unity's
        /// WWW fetches a URL over time and decodes the image.
        /// </summary>
        public WWW(string url) { bytes = File.Exists(url) ? File.ReadAllBytes(url) : null; }

        public bool isDone { get { return true; } }

        public Texture2D texture { get { return bytes != null ? new Texture2D() : null; } }

        public void Dispose() { }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation
    {
        public bool allowSceneActivation;
        public bool isDone { get; internal set; }
    }

    public static class Resources
    {
        /// <summary>
        /// Empty body; Unity's unloads unused assets and returns an AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets() { }
    }

    public enum KeyCode { Escape }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) { return Engine.key == key; }
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed, writable fields; Unity's Screen.width and height are read-only and
        /// report the real display.
        /// </summary>
        public static int width = 1280;
        public static int height = 720;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    // The Android side of the app: each call prints its class and method.
    public class AndroidJavaObject : IDisposable
    {
        private readonly string className;

        public AndroidJavaObject(string className) { this.className = className; }

        public void CallStatic(string methodName) { Console.WriteLine("Android " + className + "." + methodName); }

        public void Dispose() { }
    }

    public static class Application
    {
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

        public static void OpenURL(string url) { Console.WriteLine("OpenURL " + url); }

        public static void LoadLevel(string name) { Engine.Load(name, null); }
    }

    // Kept in memory and in a file of key=value lines in the working directory.
    public static class PlayerPrefs
    {
        internal const string FileName = "PlayerPrefs.txt";
        internal static Dictionary<string, int> prefs;

        private static Dictionary<string, int> Prefs
        {
            get
            {
                return prefs ?? (prefs = File.Exists(FileName)
                    ? File.ReadAllLines(FileName).Where(l => l.Contains('=')).Select(l => l.Split('=', 2))
                        .ToDictionary(p => p[0], p => int.Parse(p[1]))
                    : new Dictionary<string, int>());
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            int value;
            return Prefs.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value) { Prefs[key] = value; }

        public static void Save() { File.WriteAllLines(FileName, Prefs.Select(p => p.Key + "=" + p.Value)); }
    }

    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class Animator : Behaviour { }

    public class Camera : Behaviour
    {
        public static Camera main { get { return GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>(); } }
    }

    public class Collision
    {
        public GameObject gameObject { get; }

        public Collision(GameObject other) { gameObject = other; }
    }

    // The engine's frame loop, driven by the start.
    public static class Engine
    {
        // Asked to build the named scene when the code loads it.
        public static Action<string> BuildScene;
        public static string ActiveScene { get; private set; }
        public static readonly List<string> Drawn = new List<string>();
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> pending = new List<MonoBehaviour>();
        internal static readonly List<(MonoBehaviour owner, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
        private static readonly List<(MonoBehaviour owner, IEnumerator routine, Func<bool> ready)> coroutines = new List<(MonoBehaviour, IEnumerator, Func<bool>)>();
        private static (string scene, AsyncOperation op)? load;
        private static int frame;
        internal static (float x, float y)? tap;
        internal static KeyCode? key;

        public static IReadOnlyList<GameObject> Objects { get { return objects; } }

        // A fresh start of the app: its first scene, and the saved PlayerPrefs read again.
        public static void Launch(string scene)
        {
            objects.Clear(); pending.Clear(); invokes.Clear(); coroutines.Clear(); Drawn.Clear();
            frame = 0;
            PlayerPrefs.prefs = null;
            Load(scene, null);
            Step();
        }

        internal static void Load(string scene, AsyncOperation op) { load = (scene, op); }

        public static void Step()
        {
            Time.time = frame++ * Time.deltaTime;
            if (load.HasValue)
            {
                var (scene, op) = load.Value;
                load = null;
                objects.RemoveAll(o => !Root(o).persistent);
                pending.RemoveAll(b => !objects.Contains(b.gameObject));
                ActiveScene = scene;
                BuildScene(scene);
                if (op != null) op.isDone = true;
            }
            var fresh = pending.Where(b => b.enabled && b.gameObject.activeInHierarchy).ToList();
            pending.RemoveAll(fresh.Contains);
            foreach (var b in fresh) Call(b, "Awake");
            foreach (var b in fresh) Call(b, "Start");
            foreach (var b in Live()) Call(b, "Update");
            coroutines.RemoveAll(c => !Alive(c.owner));
            foreach (var c in coroutines.ToList())
            {
                if (!Alive(c.owner) || !c.ready()) continue;
                coroutines.Remove(c);
                Advance(c.owner, c.routine);
            }
            foreach (var i in invokes.Where(i => i.at <= Time.time + 0.001f).ToList())
            {
                invokes.Remove(i);
                if (Alive(i.owner)) Call(i.owner, i.method);
            }
            foreach (var b in Live()) Call(b, "LateUpdate");
            Drawn.Clear();
            foreach (var b in Live()) Call(b, "OnGUI");
        }

        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / Time.deltaTime); i++) Step();
        }

        public static void Tap(float x, float y)
        {
            tap = (x, y);
            Step();
            tap = null;
        }

        public static void Press(KeyCode k)
        {
            key = k;
            Step();
            key = null;
        }

        public static void Quit()
        {
            foreach (var b in Live()) Call(b, "OnApplicationQuit");
            PlayerPrefs.Save();
        }

        private static GameObject Root(GameObject o) { return o.transform.parent == null ? o : Root(o.transform.parent.gameObject); }

        private static bool Alive(MonoBehaviour b) { return b.gameObject.activeInHierarchy && objects.Contains(b.gameObject); }

        private static List<MonoBehaviour> Live()
        {
            return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>())
                .Where(b => b.enabled && !pending.Contains(b)).ToList();
        }

        // Runs a coroutine to its next yield and waits on what it yields, from the next frame on.
        internal static void Advance(MonoBehaviour owner, IEnumerator routine)
        {
            try
            {
                if (!routine.MoveNext()) return;
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception in " + owner.GetType().Name + ": " + e.Message);
                return;
            }
            int from = frame;
            object y = routine.Current;
            float until = Time.time + ((y as WaitForSeconds)?.seconds ?? 0) - 0.001f;
            var op = y as AsyncOperation;
            coroutines.Add((owner, routine, () => frame > from && Time.time >= until && (op == null || op.isDone)));
        }

        // Calls a script's method by name, as the engine does; an exception is printed and the frame goes on.
        internal static void Call(MonoBehaviour b, string method, object value = null)
        {
            var m = b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m == null) return;
            var ps = m.GetParameters();
            try
            {
                object[] args = null;
                if (ps.Length == 1)
                    args = new[] { value is string s && ps[0].ParameterType != typeof(string) ? Convert.ChangeType(s, ps[0].ParameterType) : value };
                m.Invoke(b, args);
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception in " + b.GetType().Name + "." + method + ": " + (e.InnerException ?? e).Message);
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public float fillAmount = 1f;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// allowSceneActivation is never read, and the scene switches on the next Engine.Step;
        /// Unity holds back activation while allowSceneActivation is false.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            Engine.Load(sceneName, op);
            return op;
        }
    }
}
