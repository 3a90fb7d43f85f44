// Stand-in for Unity physics (UnityEngine): colliders and queries on axis-aligned bounds; bodies fall and land on solid colliders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public partial class Collider : Component
{
    public bool enabled = true, isTrigger;
    public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    public Rigidbody attachedRigidbody { get { for (var t = transform; t is not null; t = t.p) { var r = t.GetComponent<Rigidbody>(); if (r is not null) return r; } return null; } }
    protected Vector3 Size(Vector3 v) { var s = Vector3.Scale(transform.lossyScale, v); return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)); }
}

// Rotation is ignored: the bounds stay axis-aligned.
public partial class BoxCollider : Collider
{
    public Vector3 center, size = Vector3.one;
    public override Bounds bounds => new(transform.TransformPoint(center), Size(size));
}

public partial class CapsuleCollider : Collider
{
    public Vector3 center;
    public float radius = 0.5f, height = 2f;
    public override Bounds bounds { get { var s = Size(Vector3.one); float r = radius * Math.Max(s.x, s.z); return new(transform.TransformPoint(center), new Vector3(2 * r, Math.Max(height * s.y, 2 * r), 2 * r)); } }
}

public partial class Rigidbody : Component
{
    public Vector3 velocity;
    public bool useGravity = true, isKinematic;
    public Vector3 position { get => transform.position; set => transform.position = value; }
    public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
    /// <summary>
    /// MovePosition sets the transform at once in this stub, whereas Unity applies it during the
    /// next physics step.
    /// </summary>
    public void MovePosition(Vector3 position) => this.position = position;
}

public struct RaycastHit
{
    public Collider collider;
    public Vector3 point;
    public float distance;
    public Transform transform => collider ? collider.transform : null;
}

public static partial class Physics
{
    public static Vector3 gravity = new(0, -9.81f, 0);
    internal static HashSet<int> ignored = new();
    static int Key(int a, int b) => Math.Min(a, b) * 32 + Math.Max(a, b);
    public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) { if (ignore) ignored.Add(Key(layer1, layer2)); else ignored.Remove(Key(layer1, layer2)); }
    public static bool GetIgnoreLayerCollision(int layer1, int layer2) => ignored.Contains(Key(layer1, layer2));
    // Enabled colliders on active objects in the mask, triggers too.
    static IEnumerable<Collider> Q(int mask) => Engine.All<Collider>().Where(c => c.enabled && (mask & 1 << c.gameObject.layer) != 0);
    public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1) => Q(layerMask).Where(c => (c.bounds.ClosestPoint(position) - position).sqrMagnitude <= radius * radius).ToArray();
    /// <summary>
    /// The orientation argument is ignored here, so the box stays axis-aligned; Unity rotates the
    /// query box by it.
    /// </summary>
    public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation = default, int layerMask = -1) { var b = new Bounds(center, halfExtents * 2); return Q(layerMask).Where(c => c.bounds.Intersects(b)).ToArray(); }
    // Tested as the box around the capsule.
    public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layerMask = -1)
    {
        var r = new Vector3(radius, radius, radius); Vector3 lo = Vector3.Min(start, end) - r, hi = Vector3.Max(start, end) + r;
        var b = new Bounds((lo + hi) / 2, hi - lo);
        return Q(layerMask).Any(c => c.bounds.Intersects(b));
    }
    public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = -1) => Raycast(origin, direction, out _, maxDistance, layerMask);
    // A collider that holds the origin is not hit, as in Unity.
    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = -1)
    {
        hitInfo = default;
        var d = direction.normalized;
        foreach (var c in Q(layerMask))
        {
            // Hits are tested against each collider's bounds rather than its real shape, as Unity
            // does.
            var b = c.bounds; float en = float.NegativeInfinity, ex = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float o = origin[i], v = d[i], lo = b.min[i], hi = b.max[i];
                if (Math.Abs(v) < 1e-8f) { if (o < lo || o > hi) en = float.PositiveInfinity; }
                else { float t0 = (lo - o) / v, t1 = (hi - o) / v; en = Math.Max(en, Math.Min(t0, t1)); ex = Math.Min(ex, Math.Max(t0, t1)); }
            }
            if (en >= 0 && en <= ex && en <= maxDistance) { maxDistance = en; hitInfo = new RaycastHit { collider = c, distance = en, point = origin + d * en }; }
        }
        return hitInfo.collider is not null;
    }
    // A fixed step: gravity, move, land on top of a solid collider without a body (the floor).
    internal static void Simulate(float dt)
    {
        var solids = Engine.All<Collider>().Where(c => c.enabled && !c.isTrigger && c.attachedRigidbody is null).ToList();
        foreach (var rb in Engine.All<Rigidbody>().Where(r => !r.isKinematic).ToList())
        {
            if (rb.useGravity) rb.velocity += gravity * dt;
            var col = rb.GetComponents<Collider>().FirstOrDefault(c => c.enabled && !c.isTrigger);
            float b0 = col ? col.bounds.min.y : rb.position.y, top = float.NegativeInfinity;
            rb.position += rb.velocity * dt;
            if (rb.velocity.y > 0) continue;
            var nb = col ? col.bounds : new Bounds(rb.position, Vector3.zero);
            foreach (var s in solids)
            {
                var sb = s.bounds;
                if (sb.min.x < nb.max.x && sb.max.x > nb.min.x && sb.min.z < nb.max.z && sb.max.z > nb.min.z && b0 >= sb.max.y - 1e-3f && nb.min.y < sb.max.y
                    && !ignored.Contains(Key(rb.gameObject.layer, s.gameObject.layer))) top = Math.Max(top, sb.max.y);
            }
            if (top > float.NegativeInfinity) { rb.position += Vector3.up * (top - nb.min.y); rb.velocity = new Vector3(rb.velocity.x, 0, rb.velocity.z); }
        }
    }
}
