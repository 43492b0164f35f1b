// Stand-in for the Unity engine: 2-D colliders, bodies, contacts and raycasts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
  public class Collider2D : Component {
    public bool isTrigger;
    internal virtual Vector2 Extent => new Vector2(0, 0);
    // Centred on the object, sized by its scale, z extent 0.
    public Bounds bounds {
      get {
        Vector3 s = transform.localScale;
        // The box ignores rotation, unlike Unity, whose bounds enclose the rotated collider.
        return new Bounds(transform.position, new Vector3(Extent.x * Math.Abs(s.x), Extent.y * Math.Abs(s.y), 0));
      }
    }
  }

  public class BoxCollider2D : Collider2D {
    public Vector2 size = new Vector2(1, 1);
    internal override Vector2 Extent => size;
  }

  public class CircleCollider2D : Collider2D {
    public float radius = 0.5f;
    internal override Vector2 Extent => new Vector2(2 * radius, 2 * radius);
  }

  public class Rigidbody2D : Component {
    public Vector2 velocity;
  }

  public class Collision2D { }

  public struct RaycastHit2D {
    public Collider2D collider;
  }

  public struct LayerMask {
    int value;
    internal static Dictionary<string, int> layers = new Dictionary<string, int> { ["Default"] = 0 };
    public static int NameToLayer(string name) => layers.TryGetValue(name, out int n) ? n : -1;
    public static implicit operator int(LayerMask m) => m.value;
    public static implicit operator LayerMask(int v) => new LayerMask { value = v };
  }

  public static class Physics2D {
    internal static HashSet<(int, int)> ignored = new HashSet<(int, int)>();
    static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

    public static void IgnoreLayerCollision(int layer1, int layer2) {
      ignored.Add((layer1, layer2));
      ignored.Add((layer2, layer1));
    }

    static List<Collider2D> Colliders =>
      Engine.objects.Where(o => !o.destroyed).SelectMany(o => o.components.OfType<Collider2D>()).Where(c => !c.destroyed).ToList();

    static bool Overlap(Bounds a, Bounds b) =>
      a.min.x <= b.max.x && a.max.x >= b.min.x && a.min.y <= b.max.y && a.max.y >= b.min.y;

    // The nearest collider on the segment from origin along direction for distance, in the xy plane.
    public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask = -1) {
      direction.Normalize();
      Collider2D best = null;
      float bestT = float.MaxValue;
      foreach (Collider2D c in Colliders) {
        // Hits are tested against these axis-aligned boxes, so a circle is hit at its square's
        // corners, unlike Unity; the default mask of -1 also takes in every layer, where Unity's
        // default skips Ignore Raycast.
        if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
        Bounds b = c.bounds;
        float lo = 0, hi = distance;
        if (Slab(origin.x, direction.x, b.min.x, b.max.x, ref lo, ref hi) && Slab(origin.y, direction.y, b.min.y, b.max.y, ref lo, ref hi) && lo < bestT) {
          best = c;
          bestT = lo;
        }
      }
      return new RaycastHit2D { collider = best };
    }

    static bool Slab(float o, float d, float min, float max, ref float lo, ref float hi) {
      if (Math.Abs(d) < 1e-7f) return o >= min && o <= max;
      float t1 = (min - o) / d, t2 = (max - o) / d;
      lo = Math.Max(lo, Math.Min(t1, t2));
      hi = Math.Min(hi, Math.Max(t1, t2));
      return lo <= hi;
    }

    static bool Collide(Collider2D a, Collider2D b) => a.gameObject != b.gameObject && !ignored.Contains((a.gameObject.layer, b.gameObject.layer));

    // Moves every body by its velocity and out of solid colliders without a body, then tells bodies
    // which overlaps started or ended.
    internal static void Step(float dt) {
      var bodies = Engine.objects.Where(o => !o.destroyed).Select(o => o.rigidbody2D).Where(b => b != null).ToList();
      foreach (Rigidbody2D body in bodies)
        body.transform.position = body.transform.position + (Vector3)(body.velocity * dt);
      List<Collider2D> colliders = Colliders;
      foreach (Rigidbody2D body in bodies) {
        Collider2D mine = body.collider2D;
        if (mine == null || mine.isTrigger) continue;
        foreach (Collider2D other in colliders) {
          if (other.isTrigger || other.rigidbody2D != null || !Collide(mine, other)) continue;
          Bounds a = mine.bounds, b = other.bounds;
          float dx = Math.Min(a.max.x, b.max.x) - Math.Max(a.min.x, b.min.x), dy = Math.Min(a.max.y, b.max.y) - Math.Max(a.min.y, b.min.y);
          if (dx <= 0 || dy <= 0) continue;
          Vector3 push = dx < dy ? new Vector3(a.center.x < b.center.x ? -dx : dx, 0, 0) : new Vector3(0, a.center.y < b.center.y ? -dy : dy, 0);
          body.transform.position = body.transform.position + push;
        }
      }
      contacts.RemoveWhere(p => p.Item1 == null || p.Item2 == null);
      foreach (Rigidbody2D body in bodies) {
        Collider2D mine = body.collider2D;
        if (mine == null) continue;
        foreach (Collider2D other in colliders) {
          if (!Collide(mine, other)) continue;
          bool touching = Overlap(mine.bounds, other.bounds), was = contacts.Contains((mine, other));
          if (touching == was) continue;
          if (touching) contacts.Add((mine, other)); else contacts.Remove((mine, other));
          // Only the body's own object is told, and an ended trigger overlap sends no
          // OnTriggerExit2D, unlike Unity, which messages both sides and reports trigger exits.
          if (other.isTrigger) { if (touching) Engine.Send(body.gameObject, "OnTriggerEnter2D", other); }
          else Engine.Send(body.gameObject, touching ? "OnCollisionEnter2D" : "OnCollisionExit2D", new Collision2D());
        }
      }
    }

    internal static void Reset() { ignored.Clear(); contacts.Clear(); }
  }
}
