// Stand-in for the Unity engine (UnityEngine): rigidbodies moved by velocity and gravity, and
// trigger enter/exit between box and sphere colliders sized by their objects' world scale.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public Rigidbody attachedRigidbody => gameObject.GetComponent<Rigidbody>();
        internal virtual (Vector3 min, Vector3 max) Bounds()
        {
            // Boxes are taken as axis-aligned, so the object's rotation is ignored, unlike Unity.
            var half = Vector3.Scale(transform.lossyScale, new Vector3(0.5f, 0.5f, 0.5f));
            half = new Vector3(Mathf.Abs(half.x), Mathf.Abs(half.y), Mathf.Abs(half.z));
            return (transform.position - half, transform.position + half);
        }
    }

    public class BoxCollider : Collider { }

    public class SphereCollider : Collider
    {
        internal float Radius => 0.5f * System.Math.Max(Mathf.Abs(transform.lossyScale.x), System.Math.Max(Mathf.Abs(transform.lossyScale.y), Mathf.Abs(transform.lossyScale.z)));
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool useGravity = true;
        public bool isKinematic;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static bool Live(Collider c) => !c.destroyed && c.enabled && c.gameObject.activeInHierarchy;

        static bool Overlap(Collider a, Collider b)
        {
            if (a is SphereCollider && !(b is SphereCollider)) return Overlap(b, a);
            var (amin, amax) = a.Bounds();
            if (b is SphereCollider sphere)
            {
                var c = sphere.transform.position;
                float r = sphere.Radius;
                float dx = c.x - Clamp(c.x, amin.x, amax.x);
                float dy = c.y - Clamp(c.y, amin.y, amax.y);
                float dz = c.z - Clamp(c.z, amin.z, amax.z);
                return dx * dx + dy * dy + dz * dz <= r * r + 1e-5f;
            }
            var (bmin, bmax) = b.Bounds();
            return amin.x <= bmax.x && bmin.x <= amax.x && amin.y <= bmax.y && bmin.y <= amax.y && amin.z <= bmax.z && bmin.z <= amax.z;
        }

        static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;

        internal static void Simulate(List<Component> all)
        {
            foreach (var rb in all.OfType<Rigidbody>().ToList())
            {
                if (rb.destroyed || !rb.gameObject.activeInHierarchy || rb.isKinematic) continue;
                if (rb.useGravity) rb.velocity += gravity * Engine.FrameTime;
                rb.transform.position += rb.velocity * Engine.FrameTime;
            }
            var colliders = all.OfType<Collider>().Where(Live).ToList();
            var now = new HashSet<(Collider, Collider)>();
            foreach (var a in colliders.Where(c => c.attachedRigidbody != null))
                foreach (var b in colliders)
                    if (a != b && !(b.attachedRigidbody != null && now.Contains((b, a))) && Overlap(a, b)) now.Add((a, b));
            foreach (var pair in now.Where(p => !touching.Contains(p)).ToList()) Tell(pair, "OnTriggerEnter");
            foreach (var pair in touching.Where(p => !now.Contains(p) && Live(p.Item1) && Live(p.Item2)).ToList()) Tell(pair, "OnTriggerExit");
            touching = now;
        }

        static void Tell((Collider a, Collider b) pair, string message)
        {
            foreach (var mb in pair.a.gameObject.components.OfType<MonoBehaviour>().ToList())
                if (mb.isActiveAndEnabled) Engine.Send(mb, message, pair.b);
            foreach (var mb in pair.b.gameObject.components.OfType<MonoBehaviour>().ToList())
                if (mb.isActiveAndEnabled) Engine.Send(mb, message, pair.a);
        }
    }
}
