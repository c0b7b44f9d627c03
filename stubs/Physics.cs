// Plain stand-in for the Unity engine's physics (colliders as axis-aligned boxes, ray casts, rigid bodies
// integrated once a frame). Not Unity's code: written here from what the game's scripts call.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>An axis-aligned box in world space.</summary>
    public struct Bounds
    {
        public Vector3 center, extents;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
        public bool Contains(Vector3 p) =>
            MathF.Abs(p.x - center.x) <= extents.x && MathF.Abs(p.y - center.y) <= extents.y && MathF.Abs(p.z - center.z) <= extents.z;
        internal static Bounds Around(IEnumerable<Vector3> points)
        {
            Vector3 lo = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), hi = -lo;
            foreach (var p in points)
            {
                lo = new Vector3(MathF.Min(lo.x, p.x), MathF.Min(lo.y, p.y), MathF.Min(lo.z, p.z));
                hi = new Vector3(MathF.Max(hi.x, p.x), MathF.Max(hi.y, p.y), MathF.Max(hi.z, p.z));
            }
            return new Bounds((lo + hi) * 0.5f, hi - lo);
        }
        /// <summary>Distance along the unit direction d at which the ray from o enters the box, if within maxDistance.</summary>
        internal bool Enter(Vector3 o, Vector3 d, float maxDistance, out float t)
        {
            float t0 = 0, t1 = maxDistance;
            Vector3 lo = min, hi = max;
            for (int i = 0; i < 3; i++)
            {
                float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z;
                float a = i == 0 ? lo.x : i == 1 ? lo.y : lo.z, b = i == 0 ? hi.x : i == 1 ? hi.y : hi.z;
                if (MathF.Abs(di) < 1e-9f) { if (oi < a || oi > b) { t = 0; return false; } continue; }
                float ta = (a - oi) / di, tb = (b - oi) / di;
                t0 = MathF.Max(t0, MathF.Min(ta, tb)); t1 = MathF.Min(t1, MathF.Max(ta, tb));
            }
            t = t0;
            return t0 <= t1;
        }
        internal bool Intersects(Bounds o) =>
            min.x < o.max.x && o.min.x < max.x && min.y < o.max.y && o.min.y < max.y && min.z < o.max.z && o.min.z < max.z;
    }

    public abstract class Collider : Component
    {
        public bool isTrigger;
        /// <summary>False when the collider has no shape (e.g. a mesh collider without a mesh).</summary>
        internal abstract bool TryGetBounds(out Bounds b);
    }

    /// <summary>A box in the object's space; seen by ray casts as the world axis-aligned box around it.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        internal override bool TryGetBounds(out Bounds b)
        {
            Vector3 e = size * 0.5f;
            var corners = new List<Vector3>(8);
            for (int i = 0; i < 8; i++)
                corners.Add(transform.TransformPoint(new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
            b = Bounds.Around(corners);
            return true;
        }
    }

    /// <summary>Seen by ray casts as the world axis-aligned box around its object's MeshFilter mesh.</summary>
    public class MeshCollider : Collider
    {
        internal override bool TryGetBounds(out Bounds b)
        {
            var mesh = GetComponent<MeshFilter>()?.sharedMesh;
            var v = mesh == null ? Array.Empty<Vector3>() : mesh.vertices;
            b = v.Length == 0 ? default : Bounds.Around(v.Select(p => transform.TransformPoint(p)));
            return v.Length > 0;
        }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        // pairs given to IgnoreCollision: a ray starting inside one of them passes through the other
        static readonly HashSet<(Collider, Collider)> ignored = new();
        static Physics() { Device.Resetting += () => ignored.Clear(); }

        public static void IgnoreCollision(Collider a, Collider b)
        {
            ignored.RemoveWhere(p => p.Item1 == null || p.Item2 == null);
            if (a != null && b != null) { ignored.Add((a, b)); ignored.Add((b, a)); }
        }

        static IEnumerable<T> Live<T>() where T : Component =>
            Device.Current == null ? Enumerable.Empty<T>() :
            Device.Current.Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.Components.OfType<T>()).ToList();

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = Mathf.Infinity) =>
            Raycast(new Ray(origin, direction), out hit, maxDistance);

        /// <summary>Nearest collider the ray enters within maxDistance; triggers and colliders holding the origin are skipped.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = Mathf.Infinity)
        {
            hit = default;
            if (ray.direction == Vector3.zero) return false;
            Collider best = null; float bestT = float.PositiveInfinity;
            var boxes = Boxes();
            var inside = boxes.Where(x => x.b.Contains(ray.origin)).Select(x => x.c).ToList();
            foreach (var (c, b) in boxes)
            {
                if (c.isTrigger || b.Contains(ray.origin) || inside.Any(i => ignored.Contains((i, c)))) continue;
                if (b.Enter(ray.origin, ray.direction, maxDistance, out float t) && t < bestT) { best = c; bestT = t; }
            }
            if (best == null) return false;
            hit = new RaycastHit { collider = best, rigidbody = BodyOf(best), distance = bestT, point = ray.GetPoint(bestT) };
            return true;
        }

        // each active collider with a shape, and its world box
        static List<(Collider c, Bounds b)> Boxes()
        {
            var boxes = new List<(Collider c, Bounds b)>();
            foreach (var c in Live<Collider>()) if (c.TryGetBounds(out var b)) boxes.Add((c, b));
            return boxes;
        }

        static Rigidbody BodyOf(Collider c)
        {
            Rigidbody rb = null;
            for (var tr = c.transform; tr != null && rb == null; tr = tr.parent) rb = tr.GetComponent<Rigidbody>();
            return rb;
        }

        /// <summary>
        /// One step for every active Rigidbody of the current device (the host calls it after FixedUpdate).
        /// The only contact: a body's collider sunk into a collider with no Rigidbody (the ground) is put back
        /// on top of it and loses its downward speed. Bodies pass through each other.
        /// </summary>
        internal static void Step(float dt)
        {
            var bodies = Live<Rigidbody>();
            foreach (var rb in bodies) rb.Integrate(dt);
            var solid = Boxes().Where(x => !x.c.isTrigger && BodyOf(x.c) == null).Select(x => x.b).ToList();
            foreach (var rb in bodies)
            {
                var c = rb.GetComponent<Collider>();
                if (c == null || c.isTrigger) continue;
                foreach (var gb in solid)
                    if (c.TryGetBounds(out var b) && b.Intersects(gb))
                    {
                        rb.transform.position += new Vector3(0, gb.max.y - b.min.y, 0);
                        rb.velocity.y = MathF.Max(rb.velocity.y, 0);
                    }
            }
        }
    }

    /// <summary>
    /// A body moved by forces: semi-implicit Euler, centre of mass at the transform's position,
    /// and a plain scalar moment of inertia equal to the mass (enough for the hover tanks' turning).
    /// Angular velocity is in radians per second, world axes.
    /// </summary>
    public class Rigidbody : Component
    {
        public float mass = 1, drag = 0, angularDrag = 0.05f;
        public Vector3 velocity, angularVelocity;
        Vector3 force, torque;

        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        public void AddForce(Vector3 f) => force += f;
        public void AddRelativeTorque(Vector3 t) => torque += transform.rotation * t;
        public void AddForceAtPosition(Vector3 f, Vector3 pos) { force += f; torque += Vector3.Cross(pos - transform.position, f); }

        internal void Integrate(float dt)
        {
            Vector3 f = force, tq = torque;
            force = torque = Vector3.zero;
            float m = mass > 0 ? mass : 1;
            velocity += (f / m + Physics.gravity) * dt;
            velocity *= 1 / (1 + drag * dt);
            angularVelocity += tq / m * dt;
            angularVelocity *= 1 / (1 + angularDrag * dt);
            transform.position += velocity * dt;
            float w = angularVelocity.magnitude;
            if (w > 1e-7f)
                transform.rotation = Quaternion.Normalize(Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation);
        }
    }
}
