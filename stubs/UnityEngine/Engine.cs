// Stand-in for the Unity engine: the frame loop the Player drives, time, input, scenes, prefabs,
// saved preferences, sound, GUI labels and the other engine services the scripts call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
  // The host side: the Player builds scenes and runs frames through this.
  internal static class Engine {
    public const float FrameTime = 0.02f;
    internal static List<GameObject> objects = new List<GameObject>();
    internal static List<Object> doomed = new List<Object>();
    internal static List<(Object obj, float at)> timed = new List<(Object, float)>();
    internal static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
    internal static List<(Rect rect, string text)> labels = new List<(Rect, string)>();
    internal static Func<int, bool> buildScene;
    internal static int pendingLevel = -1;
    internal static bool quit;
    static double fixedTime;
    static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

    // A fresh start: no objects, time at 0, preferences read again from their file.
    internal static void Reset() {
      objects.Clear(); doomed.Clear(); timed.Clear(); prefabs.Clear(); labels.Clear();
      LayerMask.layers = new Dictionary<string, int> { ["Default"] = 0 };
      Physics2D.Reset();
      Time.Reset();
      Input.Clear();
      PlayerPrefs.Load();
      pendingLevel = -1;
      quit = false;
      fixedTime = 0;
    }

    // Takes a template out of the scene; named ones are served by Resources.Load.
    internal static GameObject Prefab(GameObject go, string name = null) {
      foreach (GameObject o in Tree(go)) { objects.Remove(o); o.live = false; }
      if (name != null) prefabs[name] = go;
      return go;
    }

    static IEnumerable<GameObject> Tree(GameObject go) =>
      new[] { go }.Concat(go.transform.children.SelectMany(c => Tree(c.gameObject)));

    // Copies an object with its children and components into the scene.
    internal static GameObject Clone(GameObject original, Transform parent) {
      var copy = new GameObject(parent == null ? original.name + "(Clone)" : original.name) {
        tag = original.tag, layer = original.layer
      };
      copy.transform.localScale = original.transform.localScale;
      copy.transform.rotation = original.transform.rotation;
      copy.transform.position = original.transform.position;
      foreach (Component c in original.components.Where(c => !(c is Transform) && !c.destroyed)) {
        Component k = copy.Attach(c.Copy());
        if (k is MonoBehaviour m) m.started = false;
      }
      foreach (Transform child in original.transform.children.ToList()) {
        GameObject k = Clone(child.gameObject, copy.transform);
        k.transform.parent = copy.transform;
        k.transform.position = copy.transform.position + child.localPosition;
      }
      return copy;
    }

    static MethodInfo Method(Type t, string name) {
      if (!methods.TryGetValue((t, name), out MethodInfo m))
        methods[(t, name)] = m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
      return m;
    }

    static void Call(MonoBehaviour b, MethodInfo m, params object[] args) {
      try { m.Invoke(b, args); }
      catch (TargetInvocationException e) { Console.Error.WriteLine(e.InnerException); }
    }

    internal static void Send(GameObject go, string message, object arg) {
      foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList()) {
        MethodInfo m = Method(b.GetType(), message);
        if (m != null && !b.destroyed) Call(b, m, arg);
      }
    }

    static List<MonoBehaviour> Behaviours() =>
      objects.Where(o => !o.destroyed).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();

    static void Broadcast(string message) {
      StartPending();
      foreach (MonoBehaviour b in Behaviours()) {
        MethodInfo m = Method(b.GetType(), message);
        // Every live behaviour gets the message here, with no enabled check, whereas Unity skips
        // disabled behaviours.
        if (m != null && !b.destroyed && !b.gameObject.destroyed) Call(b, m);
      }
    }

    // Start runs once, before an object's first update.
    static void StartPending() {
      List<MonoBehaviour> waiting;
      while ((waiting = Behaviours().Where(b => !b.started).ToList()).Count > 0)
        foreach (MonoBehaviour b in waiting) {
          b.started = true;
          MethodInfo m = Method(b.GetType(), "Start");
          if (m != null) Call(b, m);
        }
    }

    // One frame: fixed steps for the game time that passed, then Update, OnGUI, the destroys and
    // a pending scene load.
    internal static void Frame() {
      float scaled = FrameTime * Time.timeScale;
      // realtimeSinceStartup grows by FrameTime each frame instead of by wall-clock time as in
      // Unity, so it advances at the same rate even when timeScale is 0.
      Time.realtimeSinceStartup += FrameTime;
      Time.time += scaled;
      fixedTime += scaled;
      while (fixedTime >= FrameTime - 1e-6) {
        fixedTime -= FrameTime;
        Time.deltaTime = FrameTime;
        Broadcast("FixedUpdate");
        Physics2D.Step(FrameTime);
      }
      Time.deltaTime = scaled;
      Broadcast("Update");
      labels.Clear();
      Broadcast("OnGUI");
      EndOfFrame();
      Input.NextFrame();
    }

    static void EndOfFrame() {
      foreach (var t in timed.Where(t => t.at <= Time.time).ToList()) { timed.Remove(t); doomed.Add(t.obj); }
      foreach (Object o in doomed.ToList()) Remove(o);
      doomed.Clear();
      if (pendingLevel >= 0) Load(pendingLevel);
    }

    static void Remove(Object o) {
      if (o is GameObject go) {
        foreach (Transform child in go.transform.children.ToList()) Remove(child.gameObject);
        go.transform.parent = null;
        go.destroyed = true;
        foreach (Component c in go.components) c.destroyed = true;
        objects.Remove(go);
      }
      else if (o is Component c) {
        c.destroyed = true;
        c.gameObject.components.Remove(c);
      }
    }

    // Every object but the kept ones goes, and the Player builds scene n.
    internal static void Load(int n) {
      pendingLevel = -1;
      foreach (GameObject go in objects.Where(o => !o.keep && o.transform.parent == null).ToList()) Remove(go);
      Application.loadedLevel = n;
      Console.WriteLine(buildScene(n) ? $"scene {n}" : $"scene {n} is not there yet");
    }
  }

  public static class Time {
    public static float timeScale { get; set; }
    public static float deltaTime { get; internal set; }
    public static float time { get; internal set; }
    public static float realtimeSinceStartup { get; internal set; }
    internal static void Reset() { timeScale = 1; deltaTime = 0; time = 0; realtimeSinceStartup = 0; }
  }

  public enum KeyCode { Space, Escape, LeftShift, RightShift }
  public enum TouchPhase { Began, Moved, Stationary, Ended }

  public struct Touch {
    public Vector2 position;
    public TouchPhase phase;
  }

  // Set by the Player each frame; downs, ups, Began and Ended hold for one frame.
  public static class Input {
    public static Vector3 mousePosition { get; internal set; }
    internal static bool mouseDown, mouseUp;
    internal static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
    internal static Touch? touch;
    /// <summary>
    /// Only button 0 is tracked. Other buttons always give false here, unlike Unity.
    /// </summary>
    public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
    public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;
    public static bool GetKey(KeyCode key) => held.Contains(key);
    public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    public static bool GetKeyUp(KeyCode key) => up.Contains(key);
    public static int touchCount => touch == null ? 0 : 1;
    /// <summary>
    /// The index is ignored and at most one touch exists, while Unity reports every finger by its
    /// index.
    /// </summary>
    public static Touch GetTouch(int index) => touch.Value;
    internal static void NextFrame() { mouseDown = mouseUp = false; down.Clear(); up.Clear(); touch = null; }
    internal static void Clear() { NextFrame(); held.Clear(); mousePosition = Vector3.zero; }
  }

  public static class Screen {
    public static int width => 1920;
    public static int height => 1080;
  }

  // Orthographic, at (0, 0, -10), half height 5, over the whole screen.
  public class Camera : Component {
    /// <summary>
    /// Camera.main is a fixed camera that needs no scene object, unlike Unity, which looks for a
    /// camera tagged MainCamera and can give null.
    /// </summary>
    public static Camera main { get; } = new Camera();
    public Vector3 ScreenToWorldPoint(Vector3 p) {
      float unit = Screen.height / 10f;
      return new Vector3((p.x - Screen.width / 2f) / unit, (p.y - Screen.height / 2f) / unit, p.z - 10);
    }
  }

  public static class Application {
    public static int loadedLevel { get; internal set; }
    public static void LoadLevel(int index) => Engine.pendingLevel = index;
    public static void Quit() => Engine.quit = true;
  }

  // Kept in a plain text file in the working folder, one "key=value" a line.
  public static class PlayerPrefs {
    const string File = "PlayerPrefs.txt";
    static Dictionary<string, int> values = new Dictionary<string, int>();
    internal static void Load() {
      values = System.IO.File.Exists(File)
        ? System.IO.File.ReadAllLines(File).Select(l => l.Split('=')).Where(p => p.Length == 2).ToDictionary(p => p[0], p => int.Parse(p[1]))
        : new Dictionary<string, int>();
    }
    public static bool HasKey(string key) => values.ContainsKey(key);
    public static int GetInt(string key) => values.TryGetValue(key, out int v) ? v : 0;
    public static void SetInt(string key, int value) {
      values[key] = value;
      // The file is rewritten on every SetInt, whereas Unity writes preferences out on Save or
      // when the application quits.
      System.IO.File.WriteAllLines(File, values.Select(p => $"{p.Key}={p.Value}"));
    }
  }

  public static class Resources {
    public static Object Load(string path) => Engine.prefabs.TryGetValue(path, out GameObject go) ? go : null;
  }

  public static class Debug {
    public static void Log(object message) => Console.Error.WriteLine(message);
    /// <summary>
    /// Draws nothing here, unlike Unity, which shows the ray in the scene view.
    /// </summary>
    public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
  }

  public static class Random {
    static System.Random random = new System.Random();
    /// <summary>
    /// The float version never returns max here, since NextDouble is below 1, while Unity's float
    /// Range can return max.
    /// </summary>
    public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    public static int Range(int min, int max) => random.Next(min, max);
  }

  public class GUIStyleState {
    public Color textColor;
  }

  public class GUIStyle {
    public int fontSize;
    public GUIStyleState normal = new GUIStyleState();
  }

  public static class GUI {
    /// <summary>
    /// The style is ignored. Only the rect and text are kept, until labels is cleared before the
    /// next OnGUI pass.
    /// </summary>
    public static void Label(Rect position, string text, GUIStyle style) => Engine.labels.Add((position, text));
  }

  public struct AnimatorStateInfo {
    string name;
    internal AnimatorStateInfo(string name) { this.name = name; }
    public bool IsName(string state) => state == name;
  }

  // Keeps bools and triggers; with no clips its state stays "Idle".
  public class Animator : Component {
    internal Dictionary<string, bool> bools = new Dictionary<string, bool>();
    internal HashSet<string> triggers = new HashSet<string>();
    public void SetBool(string name, bool value) => bools[name] = value;
    public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
    /// <summary>
    /// Triggers stay set and are never used up here, while Unity resets a trigger once a transition
    /// consumes it.
    /// </summary>
    public void SetTrigger(string name) => triggers.Add(name);
    public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo("Idle");
    internal override Component Copy() {
      var a = (Animator)MemberwiseClone();
      a.bools = new Dictionary<string, bool>(bools);
      a.triggers = new HashSet<string>(triggers);
      return a;
    }
  }

  // Sprites and clips are named blanks that the Player makes.
  public class Sprite : Object {
    internal Sprite(string name) { this.name = name; }
  }

  public class AudioClip : Object {
    internal AudioClip(string name) { this.name = name; }
  }

  public class SpriteRenderer : Component {
    public Sprite sprite;
    public Color color = Color.white;
  }

  // The speaker's stand-in: playing prints the clip's name.
  public class AudioSource : Component {
    public AudioClip clip;
    public float volume = 1;
    public bool loop;
    /// <summary>
    /// Play only prints the clip's name, ignoring volume and loop, and Stop does nothing.
    /// </summary>
    public void Play() => Console.WriteLine($"sound: {(clip == null ? "none" : clip.name)}");
    public void Stop() { }
  }
}
