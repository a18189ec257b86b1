// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI): the members that the scripts call, and the
// player loop (Engine) that runs them as the engine does: Awake when a component is added (once the scene
// is loaded), Start before a component's first Update, Update every frame on active objects, Time moving
// a fixed step a frame. PlayerPrefs keeps its keys in the file that the setting PLAYERPREFS names.
// The game is 2D: rotations turn about the z axis only.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    public virtual string name { get; set; }
}

public class GameObject : Object
{
    internal static List<GameObject> all = new List<GameObject>();
    internal List<Component> components = new List<Component>();
    private bool active = true;
    public Transform transform;

    public GameObject(string name)
    {
        this.name = name;
        all.Add(this);
        transform = AddComponent<Transform>();
    }

    public static GameObject Find(string name)
    {
        return all.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
    }

    public bool activeSelf { get { return active; } }

    public bool activeInHierarchy
    {
        get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
    }

    public void SetActive(bool value)
    {
        bool wasActive = active;
        active = value;
        // an animator starts again from its default state when its object is activated
        if (value && !wasActive)
        {
            foreach (Animator animator in transform.GetComponentsInChildren<Animator>()) animator.state = null;
        }
    }

    public T AddComponent<T>() where T : Component, new()
    {
        T component = new T();
        component.gameObject = this;
        components.Add(component);
        Engine.added(component);
        return component;
    }

    public T GetComponent<T>()
    {
        return components.OfType<T>().FirstOrDefault();
    }
}

public class Component : Object
{
    public GameObject gameObject;
    internal bool started;

    public Transform transform { get { return gameObject.transform; } }

    public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

    public T GetComponent<T>()
    {
        return gameObject.GetComponent<T>();
    }

    public T GetComponentInChildren<T>()
    {
        return GetComponentsInChildren<T>().FirstOrDefault();
    }

    // this object's and its active children's, in hierarchy order
    public T[] GetComponentsInChildren<T>()
    {
        if (!gameObject.activeInHierarchy) return new T[0];
        return gameObject.components.OfType<T>().Concat(transform.children.SelectMany(c => c.GetComponentsInChildren<T>())).ToArray();
    }
}

public class Behaviour : Component
{
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour { }
public class Canvas : Behaviour { }

public class Transform : Component
{
    internal List<Transform> children = new List<Transform>();
    private Transform parentTransform;
    /// <summary>
    /// World position is a plain field here, so moving a parent never moves its children, unlike
    /// Unity, where children follow their parent.
    /// </summary>
    public Vector3 position;
    public Quaternion rotation;

    public Transform parent
    {
        get { return parentTransform; }
        set
        {
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = value;
            if (value != null) value.children.Add(this);
        }
    }

    public Transform Find(string path)
    {
        Transform found = this;
        foreach (string part in path.Split('/'))
        {
            found = found.children.FirstOrDefault(c => c.name == part);
            if (found == null) return null;
        }
        return found;
    }

    public void RotateAround(Vector3 point, Vector3 axis, float angle)
    {
        // Only axis.z counts, and it scales the angle, whereas Unity turns about any axis and
        // normalizes it.
        float a = angle * axis.z * Mathf.Deg2Rad;
        float x = position.x - point.x, y = position.y - point.y;
        position = new Vector3(point.x + x * Mathf.Cos(a) - y * Mathf.Sin(a), point.y + x * Mathf.Sin(a) + y * Mathf.Cos(a), position.z);
        rotation.z += angle * axis.z;
    }
}

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z = 0f)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public static Vector3 zero { get { return new Vector3(); } }

    public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }

    public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
    {
        t = Math.Clamp(t, 0f, 1f);
        return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
    }
}

// a turn about the z axis, in degrees
public struct Quaternion
{
    public float z;

    public static Quaternion identity { get { return new Quaternion(); } }
}

public static class Mathf
{
    public const float PI = (float)Math.PI;
    public const float Deg2Rad = PI / 180f;

    public static float Cos(float f) { return (float)Math.Cos(f); }
    public static float Sin(float f) { return (float)Math.Sin(f); }
    public static float Abs(float f) { return Math.Abs(f); }
}

public static class Random
{
    private static System.Random random = new System.Random();

    public static int Range(int min, int max) { return random.Next(min, max); }
}

public static class Time
{
    /// <summary>
    /// The step is fixed at 0.02 s, unlike Unity, where deltaTime is measured each frame.
    /// </summary>
    public static float time, deltaTime = 0.02f;
}

public static class Screen
{
    public static int sleepTimeout;
}

public static class SleepTimeout
{
    public const int NeverSleep = -1;
}

public static class Debug
{
    public static void Log(object message) { Console.Error.WriteLine(message); }
    public static void LogError(object message) { Console.Error.WriteLine(message); }
}

public enum KeyCode { Escape = 27, Mouse0 = 323 }

public static class Input
{
    // what the host pressed in this frame
    public static HashSet<KeyCode> down = new HashSet<KeyCode>();

    public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
    public static bool GetMouseButtonDown(int button) { return down.Contains(KeyCode.Mouse0 + button); }
}

public class Animator : Behaviour
{
    // the state that Play or the last trigger set
    public string state;

    public void Play(string stateName) { state = stateName; }
    /// <summary>
    /// The trigger name becomes the state at once, whereas Unity only sets a parameter that the
    /// controller's transitions act on.
    /// </summary>
    public void SetTrigger(string name) { state = name; }
}

public class AudioClip : Object
{
    public AudioClip(string name) { this.name = name; }
}

public class AudioSource : Behaviour
{
    // the sounds played, as "clip at volume", for the host
    public static List<string> heard = new List<string>();
    public AudioClip clip;
    public float volume = 1f;
    public bool isPlaying;

    /// <summary>
    /// isPlaying stays true, since nothing here stops it, unlike Unity, where it turns false when
    /// the clip ends.
    /// </summary>
    public void Play() { isPlaying = true; }

    public void PlayOneShot(AudioClip clip, float volumeScale)
    {
        heard.Add(clip.name + " at " + (volume * volumeScale).ToString("0.00", CultureInfo.InvariantCulture));
    }
}

public static class PlayerPrefs
{
    internal static string file;
    private static Dictionary<string, string> keys;

    private static Dictionary<string, string> prefs()
    {
        if (file == null)
        {
            file = Environment.GetEnvironmentVariable("PLAYERPREFS") ?? "playerprefs.txt";
            keys = File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split('\t', 2)).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();
        }
        return keys;
    }

    public static bool HasKey(string key) { return prefs().ContainsKey(key); }
    public static int GetInt(string key) { return HasKey(key) ? int.Parse(keys[key]) : 0; }
    public static float GetFloat(string key) { return HasKey(key) ? float.Parse(keys[key], CultureInfo.InvariantCulture) : 0f; }
    public static string GetString(string key) { return HasKey(key) ? keys[key] : ""; }
    public static void SetInt(string key, int value) { prefs()[key] = value.ToString(); }
    public static void SetFloat(string key, float value) { prefs()[key] = value.ToString(CultureInfo.InvariantCulture); }
    public static void SetString(string key, string value) { prefs()[key] = value; }
    public static void Save()
    {
        Dictionary<string, string> saved = prefs();
        File.WriteAllLines(file, saved.Select(p => p.Key + "\t" + p.Value));
    }
}

// The engine's player loop, driven by the host: it builds a scene, then runs frames.
public static class Engine
{
    private static List<Component> components = new List<Component>();
    private static bool loaded;

    // unloads the scene; what is made next is a new scene, as in a new run of the game
    public static void clear()
    {
        GameObject.all.Clear();
        components.Clear();
        loaded = false;
        Time.time = 0f;
        AudioSource.heard.Clear();
        PlayerPrefs.file = null;
    }

    internal static void added(Component component)
    {
        components.Add(component);
        if (loaded) send(component, "Awake");
    }

    public static void frame()
    {
        if (!loaded)
        {
            loaded = true;
            // Awake reaches the components of inactive objects too, whereas Unity calls Awake only
            // once the object becomes active.
            foreach (Component c in components.ToList()) send(c, "Awake");
        }
        foreach (Component c in components.ToList())
        {
            if (runs(c) && !c.started)
            {
                c.started = true;
                send(c, "Start");
            }
        }
        foreach (Component c in components.ToList())
        {
            if (runs(c) && c.started) send(c, "Update");
        }
        Input.down.Clear();
        Time.time += Time.deltaTime;
    }

    private static bool runs(Component c)
    {
        return c.gameObject.activeInHierarchy && (!(c is Behaviour) || ((Behaviour)c).enabled);
    }

    private static void send(Component c, string message)
    {
        MethodInfo method = c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (method != null) method.Invoke(c, BindingFlags.DoNotWrapExceptions, null, null, null);
    }
}
