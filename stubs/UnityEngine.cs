// Stand-in for the Unity engine (UnityEngine): not Unity, which is not rebuilt here. One scene, Unity's
// order of calls, coroutines, WWW and the few engine members that the scripts in src/ use, so that they
// run; EngineHost is the host's part (run frames, clear the scene, deliver the mouse), which Unity has.
using System;
using System.Buffers.Binary;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public string name;

        static bool Gone(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => Gone(a) ? Gone(b) : !Gone(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Gone(o);
        public override bool Equals(object o) => base.Equals(o);
        public override int GetHashCode() => base.GetHashCode();

        public static T FindObjectOfType<T>() where T : Component =>
            EngineHost.objects.Where(g => g.activeSelf && !g.destroyed).SelectMany(g => g.components).OfType<T>().FirstOrDefault();

        // Destroyed at the end of the frame, as in Unity
        public static void Destroy(Object obj)
        {
            // A component passed here is ignored, while Unity destroys components as well as
            // GameObjects.
            if (obj is GameObject g) EngineHost.doomed.Add(g);
        }

        /// <summary>
        /// Does nothing in this stub, while Unity keeps the object alive across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            EngineHost.objects.Add(this);
        }

        public static GameObject Find(string name) => EngineHost.objects.FirstOrDefault(g => g.activeSelf && !g.destroyed && g.name == name);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!components.Any(required.type.IsInstanceOfType)) AddComponent(required.type);
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            if (activeSelf) component.Wake();
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value)
        {
            if (value == activeSelf || destroyed) return;
            activeSelf = value;
            foreach (var c in components.ToList())
            {
                if (value) c.Wake(); else c.Sleep();
            }
        }
    }

    public class Component : Object
    {
        internal bool awoken, started;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        internal void Wake()
        {
            if (!awoken) { awoken = true; Call("Awake"); }
            if (gameObject.activeSelf && !destroyed) Call("OnEnable");
        }

        internal void Sleep()
        {
            Call("OnDisable");
            (this as MonoBehaviour)?.StopAllCoroutines();
        }

        // Unity calls these methods by name, private ones too
        internal void Call(string method)
        {
            var m = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (m != null) EngineHost.Guard(() => m.Invoke(this, null));
        }
    }

    public class MonoBehaviour : Component
    {
        /// <summary>
        /// Runs the first step at once, as Unity does, but returns nothing, where Unity returns a
        /// Coroutine.
        /// </summary>
        public void StartCoroutine(IEnumerator routine) => EngineHost.Step(new EngineHost.Routine { owner = this, body = routine });

        public void StopAllCoroutines() => EngineHost.routines.ForEach(r => r.stopped |= r.owner == this);

        public static void print(object message) => Debug.Log(message);
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type type;
        public RequireComponent(Type requiredComponent) { type = requiredComponent; }
    }

    // The host's part: what Unity's player does around the scripts
    public static class EngineHost
    {
        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public float until;
            public bool stopped;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> doomed = new List<GameObject>();
        internal static readonly List<Routine> routines = new List<Routine>();
        static readonly List<(int frame, float at, Action act)> later = new List<(int, float, Action)>();
        static int frameCount;
        static DateTime lastFrame = DateTime.UtcNow;

        public static readonly List<string> log = new List<string>();
        internal static event Action cleared;

        // Runs an action on the first frame at least `delay` seconds after this one
        internal static void Later(float delay, Action act) => later.Add((frameCount, Time.time + delay, act));

        internal static void Guard(Action act)
        {
            try { act(); }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Debug.Log(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
            }
        }

        internal static void Step(Routine r)
        {
            bool more = false;
            Guard(() => more = r.body.MoveNext());
            if (!more) { r.stopped = true; return; }
            if (r.body.Current is WaitForSeconds wait) r.until = Time.time + wait.seconds;
            if (!routines.Contains(r)) routines.Add(r);
        }

        /// <summary>
        /// A yielded IEnumerator is not run as a nested coroutine here, unlike in Unity: the outer
        /// routine just resumes on a later frame.
        /// </summary>
        static bool Ready(Routine r) => r.body.Current is WWW www ? www.isDone : Time.time >= r.until;

        static IEnumerable<Component> Live() =>
            objects.ToList().Where(g => g.activeSelf && !g.destroyed && !doomed.Contains(g)).SelectMany(g => g.components.ToList());

        // One frame, 60 a second: Start, Update, what was put off, coroutines, then the destroyed objects
        public static void Frame()
        {
            var wait = lastFrame.AddSeconds(1.0 / 60) - DateTime.UtcNow;
            if (wait > TimeSpan.Zero) Thread.Sleep(wait);
            lastFrame = DateTime.UtcNow;
            frameCount++;
            // Time.time here counts frames at a fixed 1/60 second each, whatever time really
            // passed, while Unity's follows the real clock.
            Time.time = frameCount / 60f;
            foreach (var c in Live().Where(c => !c.started)) { c.started = true; c.Call("Start"); }
            foreach (var c in Live().Where(c => c.started)) c.Call("Update");
            foreach (var item in later.Where(l => l.frame < frameCount && l.at <= Time.time).ToList())
            {
                later.Remove(item);
                Guard(item.act);
            }
            foreach (var r in routines.ToList().Where(r => !r.stopped && r.owner.gameObject.activeSelf && Ready(r))) Step(r);
            routines.RemoveAll(r => r.stopped);
            foreach (var g in doomed.ToList()) Remove(g);
            doomed.Clear();
        }

        public static bool RunUntil(Func<bool> condition, float seconds)
        {
            float end = Time.time + seconds;
            while (!condition())
            {
                if (Time.time >= end) return false;
                Frame();
            }
            return true;
        }

        public static void Clear()
        {
            objects.ToList().ForEach(Remove);
            doomed.Clear();
            routines.Clear();
            later.Clear();
            log.Clear();
            cleared?.Invoke();
        }

        static void Remove(GameObject g)
        {
            // Only OnDisable is called here, while Unity also calls OnDestroy on a destroyed
            // script.
            if (g.activeSelf) g.components.ForEach(c => c.Sleep());
            g.destroyed = true;
            g.components.ForEach(c => c.destroyed = true);
            objects.Remove(g);
        }

        // Unity calls OnMouseDown, OnMouseDrag and OnMouseUp on the object under the mouse
        public static void Mouse(GameObject target, string message, Vector3 position)
        {
            Input.mousePosition = position;
            target.components.ToList().ForEach(c => c.Call(message));
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    // A real GET, for http on this machine and file://
    public class WWW
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
        volatile bool done;
        byte[] bytes = new byte[0];

        public string error { get; private set; }
        /// <summary>
        /// Only 0 or 1 here, while Unity's WWW reports fractions while downloading.
        /// </summary>
        public float progress => done ? 1 : 0;
        public string text => Encoding.UTF8.GetString(bytes);
        public Texture2D texture
        {
            get
            {
                var tex = new Texture2D(2, 2, TextureFormat.RGBA32, false);
                tex.LoadImage(bytes);
                return tex;
            }
        }
        internal bool isDone => done;

        public WWW(string url)
        {
            Task.Run(async () =>
            {
                try
                {
                    var uri = new Uri(url);
                    if (uri.IsFile) bytes = File.ReadAllBytes(uri.LocalPath);
                    else if (!uri.IsLoopback) error = "Cannot resolve destination host: only this machine is reached here";
                    else
                    {
                        using var response = await client.GetAsync(uri);
                        bytes = await response.Content.ReadAsByteArrayAsync();
                        if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
                catch (Exception e) { error = e.Message; }
                done = true;
            });
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            EngineHost.log.Add(message + "");
            Console.WriteLine(message);
        }
    }

    public static class Random
    {
        static readonly System.Random rng = new System.Random();
        public static int Range(int min, int max) => rng.Next(min, max);
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed width here, while Unity gives the real screen's width.
        /// </summary>
        public static int width => 1280;
    }

    public static class Input
    {
        public static Vector3 mousePosition { get; internal set; }
    }

    public class Camera
    {
        public static Camera main { get; } = new Camera();
        // One world unit a pixel
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    public enum RuntimePlatform { Android, IPhonePlayer, OSXPlayer }

    public static class Application
    {
        static string dataPath = Path.Combine(Path.GetTempPath(), "kidsgame-data");
        /// <summary>
        /// Writable, and Android unless set, while Unity's is read-only and names the platform
        /// actually running.
        /// </summary>
        public static RuntimePlatform platform = RuntimePlatform.Android;

        /// <summary>
        /// Unity's persistentDataPath is read-only, but this one can be set, and it defaults to a
        /// folder under the temp path.
        /// </summary>
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(dataPath); return dataPath; }
            set { dataPath = value; }
        }

        /// <summary>
        /// Only logs the URL, while Unity opens it.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
    }

    // Values kept in a JSON file under persistentDataPath (PlayerPrefs, and ES2's)
    internal static class KeptValues
    {
        static string PathOf(string file) => Path.Combine(Application.persistentDataPath, file);

        static Dictionary<string, string> Read(string file) => File.Exists(PathOf(file))
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(PathOf(file)))
            : new Dictionary<string, string>();

        public static string Get(string file, string key) => Read(file).TryGetValue(key, out var value) ? value : null;

        public static void Set(string file, string key, string value)
        {
            var values = Read(file);
            values[key] = value;
            File.WriteAllText(PathOf(file), JsonSerializer.Serialize(values));
        }
    }

    public static class PlayerPrefs
    {
        public static string GetString(string key) => KeptValues.Get("PlayerPrefs.json", key) ?? "";
        public static void SetString(string key, string value) => KeptValues.Set("PlayerPrefs.json", key, value);
    }

    public static class Resources
    {
        // A file of that name, any extension, under the Resources folder beside the program
        public static Object Load(string path, Type systemTypeInstance)
        {
            var dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            if (!Directory.Exists(dir) || Directory.GetFiles(dir, Path.GetFileName(path) + ".*").Length == 0) return null;
            // Only the name is set, on a new, empty asset of the type, and the file's content is
            // not read, unlike in Unity.
            var asset = (Object)Activator.CreateInstance(systemTypeInstance);
            asset.name = Path.GetFileName(path);
            return asset;
        }
    }

    public struct Vector2
    {
        public float x, y;
        public static Vector2 zero => new Vector2(0, 0);
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    public struct Rect
    {
        public float width, height;
        /// <summary>
        /// x and y are dropped here, while Unity's Rect keeps its position.
        /// </summary>
        public Rect(float x, float y, float width, float height) { this.width = width; this.height = height; }
    }

    public class Transform : Component
    {
        public Vector3 position;
    }

    public class RectTransform : Component
    {
        public Rect rect;
    }

    public class BoxCollider2D : Component
    {
        public Vector2 size;
    }

    public class AudioClip : Object { }

    // No sound device here: it logs and remembers what it plays
    public class AudioSource : Component
    {
        public AudioClip clip;
        public float volume = 1;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            // isPlaying stays true until Stop here, while in Unity it turns false when the clip
            // ends.
            isPlaying = true;
            Debug.Log("AudioSource " + gameObject.name + " plays " + (clip ? clip.name : "its clip"));
        }

        public void Stop() => isPlaying = false;
    }

    public class Animator : Component
    {
        public void Play(string stateName) => Debug.Log("Animator " + gameObject.name + " plays " + stateName);
    }

    public enum TextureFormat { RGBA32 }

    // Keeps the PNG bytes it was given; its size comes from the PNG header
    public class Texture2D : Object
    {
        byte[] png = new byte[0];
        public int width, height;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        public bool LoadImage(byte[] data)
        {
            png = data;
            // Any data of 24 bytes or more is accepted, with its size read as from a PNG header,
            // while Unity returns false for data it cannot decode and reads JPG too.
            if (data.Length < 24) return false;
            width = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(16));
            height = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(20));
            return true;
        }

        public byte[] EncodeToPNG() => png;
    }

    public class Sprite : Object
    {
        /// <summary>
        /// Ignores its arguments, while Unity's sprite holds the texture, rect and pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite();
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite;
    }

    public class InputField : Component
    {
        public string text = "";
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        public string text;
    }
}
