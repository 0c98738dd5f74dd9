/*
 * Stand-in for the Unity engine's physics and navigation (UnityEngine colliders, Rigidbody,
 * Physics, LayerMask; UnityEngine.AI). Plain: colliders are spheres (boxes are boxes), triggers
 * send OnTriggerEnter and OnTriggerExit, rigidbodies move by their velocity, and an agent walks
 * straight to its destination over ground that is all walkable.
 */
using System;
using System.Collections.Generic;
using UnityEngine.AI;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Collider : Component
    {
        public bool enabled = true, isTrigger;
        public Vector3 center;
        internal virtual Vector3 Center { get { return transform.position + center; } }
        internal virtual float Radius { get { return 0; } }
        internal bool Live { get { return enabled && !destroyed && gameObject.activeInHierarchy; } }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        internal override float Radius { get { return radius * transform.lossyScale.x; } }
    }

    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f, height = 2;
        /// <summary>
        /// Raised by half its height and then tested as a sphere of the capsule's radius, whereas a
        /// Unity CapsuleCollider's center is the middle of the capsule and its whole length counts.
        /// </summary>
        internal override Vector3 Center { get { return base.Center + Vector3.up * (height / 2 * transform.lossyScale.y); } }
        internal override float Radius { get { return radius * transform.lossyScale.x; } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        internal Vector3 Half { get { return Vector3.Scale(size, transform.lossyScale) / 2; } }
        internal override float Radius { get { return Math.Max(Half.x, Math.Max(Half.y, Half.z)); } }

        internal float DistanceTo(Vector3 p)
        {
            Vector3 d = p - Center, h = Half;
            return new Vector3(Math.Max(Math.Abs(d.x) - h.x, 0), Math.Max(Math.Abs(d.y) - h.y, 0), Math.Max(Math.Abs(d.z) - h.z, 0)).magnitude;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
    }

    public struct RaycastHit
    {
        public Vector3 point;
    }

    public struct LayerMask
    {
        public int value;
        public static string[] names = new string[32];
        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
        public static int NameToLayer(string name) { return Array.IndexOf(names, name); }
    }

    public static class Physics
    {
        internal static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static bool Overlap(Collider a, Collider b)
        {
            if (b is BoxCollider box)
                return box.DistanceTo(a.Center) < a.Radius;
            if (a is BoxCollider)
                return Overlap(b, a);
            return Vector3.Distance(a.Center, b.Center) < a.Radius + b.Radius;
        }

        /// <summary>One fixed step: bodies and agents move, then trigger pairs that start or stop touching are told.</summary>
        internal static void Simulate()
        {
            List<Collider> colliders = new List<Collider>();
            foreach (GameObject g in Engine.objects.ToArray())
                if (g.activeInHierarchy)
                    foreach (Component c in g.components.ToArray())
                    {
                        // Bodies only move by velocity here, with no gravity and no collision
                        // response, unlike a Unity Rigidbody, which falls by default.
                        if (c is Rigidbody body)
                            g.transform.position += body.velocity * Time.deltaTime;
                        else if (c is NavMeshAgent agent && agent.enabled)
                            agent.Walk();
                        else if (c is Collider collider && collider.enabled)
                            colliders.Add(collider);
                    }
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                    if ((colliders[i].isTrigger || colliders[j].isTrigger) && Overlap(colliders[i], colliders[j]))
                        now.Add((colliders[i], colliders[j]));
            HashSet<(Collider, Collider)> before = touching;
            touching = now;
            foreach ((Collider a, Collider b) in now)
                if (!before.Contains((a, b)) && a.Live && b.Live)
                {
                    Engine.SendMessage(a.gameObject, "OnTriggerEnter", b);
                    Engine.SendMessage(b.gameObject, "OnTriggerEnter", a);
                }
            foreach ((Collider a, Collider b) in before)
                if (!now.Contains((a, b)) && a.Live && b.Live)
                {
                    Engine.SendMessage(a.gameObject, "OnTriggerExit", b);
                    Engine.SendMessage(b.gameObject, "OnTriggerExit", a);
                }
        }

        /// <summary>The nearest box on a masked layer that the segment from start to end crosses.</summary>
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask)
        {
            // Only BoxColliders can be hit here. A start point inside a box reports a hit at the
            // start, whereas a Unity Linecast misses colliders that contain its origin.
            hitInfo = new RaycastHit();
            float nearest = float.MaxValue;
            Vector3 d = end - start;
            foreach (GameObject g in Engine.objects)
                if (g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0 && g.GetComponent<BoxCollider>() is BoxCollider box && box.enabled)
                {
                    float enter = 0, exit = 1;
                    float[] s = { start.x, start.y, start.z }, v = { d.x, d.y, d.z };
                    float[] min = { box.Center.x - box.Half.x, box.Center.y - box.Half.y, box.Center.z - box.Half.z };
                    float[] max = { box.Center.x + box.Half.x, box.Center.y + box.Half.y, box.Center.z + box.Half.z };
                    for (int i = 0; i < 3; i++)
                    {
                        if (v[i] == 0)
                        {
                            if (s[i] < min[i] || s[i] > max[i])
                                exit = -1;
                            continue;
                        }
                        float t1 = (min[i] - s[i]) / v[i], t2 = (max[i] - s[i]) / v[i];
                        enter = Math.Max(enter, Math.Min(t1, t2));
                        exit = Math.Min(exit, Math.Max(t1, t2));
                    }
                    if (enter <= exit && enter < nearest)
                    {
                        nearest = enter;
                        hitInfo.point = start + d * enter;
                    }
                }
            return nearest <= 1;
        }
    }
}

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f, radius = 0.5f, height = 2;
        Vector3 target;
        bool hasPath;

        public Vector3 destination { get { return hasPath ? target : transform.position; } set { SetDestination(value); } }

        public bool SetDestination(Vector3 target)
        {
            this.target = target;
            hasPath = true;
            return true;
        }

        /// <summary>One step along the ground toward the destination.</summary>
        internal void Walk()
        {
            Vector3 d = destination - transform.position;
            d.y = 0;
            if (!hasPath || d.magnitude < 0.001f)
                return;
            transform.position = Vector3.MoveTowards(transform.position, transform.position + d, speed * Time.deltaTime);
            if (new Vector3(d.x, 0, d.z).sqrMagnitude > 0.0001f)
                transform.rotation = Quaternion.LookRotation(new Vector3(d.x, 0, d.z));
        }
    }

    public struct NavMeshHit
    {
        public Vector3 position;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            // Always succeeds at the given point, ignoring maxDistance and areaMask; Unity returns
            // false when no NavMesh lies within maxDistance.
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }
    }
}
