// Stand-in for the Unity engine: objects, components and transforms.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
  public class Object {
    internal bool destroyed;
    public string name;

    // A destroyed object compares equal to null.
    public static bool operator ==(Object a, Object b) {
      bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
      return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
    }
    public static bool operator !=(Object a, Object b) => !(a == b);

    /// <summary>
    /// Only a GameObject can be cloned here; a component throws on the cast, unlike Unity, which
    /// clones its object and returns the copied component.
    /// </summary>
    public static Object Instantiate(Object original) => Engine.Clone((GameObject)original, null);
    public static void Destroy(Object obj) { if (obj != null) Engine.doomed.Add(obj); }
    public static void Destroy(Object obj, float t) { if (obj != null) Engine.timed.Add((obj, Time.time + t)); }
    public static void DontDestroyOnLoad(Object obj) => ((obj as Component)?.gameObject ?? (GameObject)obj).keep = true;
  }

  public sealed class GameObject : Object {
    public string tag = "Untagged";
    public int layer;
    public Transform transform;
    internal List<Component> components = new List<Component>();
    internal bool keep, live;

    public GameObject() : this("New Game Object") { }
    public GameObject(string name) {
      this.name = name;
      transform = Attach(new Transform());
      Engine.objects.Add(this);
      live = true;
    }

    internal T Attach<T>(T c) where T : Component { c.gameObject = this; components.Add(c); return c; }
    public T AddComponent<T>() where T : Component, new() => Attach(new T());
    public T GetComponent<T>() where T : class => components.FirstOrDefault(c => c is T && !c.destroyed) as T;
    public Collider2D collider2D => GetComponent<Collider2D>();
    public Rigidbody2D rigidbody2D => GetComponent<Rigidbody2D>();

    static IEnumerable<GameObject> Live => Engine.objects.Where(o => !o.destroyed);
    public static GameObject Find(string name) => Live.FirstOrDefault(o => o.name == name);
    public static GameObject FindGameObjectWithTag(string tag) => Live.FirstOrDefault(o => o.tag == tag);
    public static GameObject[] FindGameObjectsWithTag(string tag) => Live.Where(o => o.tag == tag).ToArray();
  }

  public class Component : Object {
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public Collider2D collider2D => gameObject.collider2D;
    public Rigidbody2D rigidbody2D => gameObject.rigidbody2D;
    public AudioSource audio => gameObject.GetComponent<AudioSource>();
    public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
    internal virtual Component Copy() => (Component)MemberwiseClone();
  }

  public class MonoBehaviour : Component {
    internal bool started;
  }

  public sealed class Transform : Component {
    Transform parentTransform;
    internal List<Transform> children = new List<Transform>();
    internal Vector3 localPosition;
    public Quaternion rotation = Quaternion.identity;
    public Vector3 localScale = Vector3.one;

    // A child keeps its offset from its parent when the parent moves.
    public Vector3 position {
      // Only the parent's position is added; unlike Unity, a parent's rotation and scale neither
      // move nor size the child.
      get => parentTransform is null ? localPosition : parentTransform.position + localPosition;
      set => localPosition = parentTransform is null ? value : value - parentTransform.position;
    }
    public Transform parent {
      get => parentTransform;
      set {
        Vector3 p = position;
        parentTransform?.children.Remove(this);
        parentTransform = value;
        value?.children.Add(this);
        position = p;
      }
    }
    public int childCount => children.Count;
    public Transform GetChild(int index) => children[index];
  }
}
