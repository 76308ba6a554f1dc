// Stand-in for the Unity engine (UnityEngine): plain 2D physics. Velocity moves a body, no gravity,
// every collider acts as a trigger, and enter and exit messages go to both objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        [NonSerialized] internal bool hasMove;
        [NonSerialized] internal Vector2 moveTarget;

        /// <summary>
        /// Read-only in this stub, while Unity's Rigidbody2D.position can also be set.
        /// </summary>
        public Vector2 position { get { return transform.position; } }

        /// <summary>Moves the body on the next step; its velocity then reads that move.</summary>
        public void MovePosition(Vector2 target)
        {
            hasMove = true;
            moveTarget = target;
        }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;

        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        /// <summary>The four corners in world space, placed by the transform.</summary>
        internal Vector2[] Corners()
        {
            Matrix4x4 m = transform.localToWorldMatrix;
            float hx = size.x / 2, hy = size.y / 2;
            return new Vector2[] {
                m.MultiplyPoint(new Vector3(offset.x - hx, offset.y - hy)),
                m.MultiplyPoint(new Vector3(offset.x + hx, offset.y - hy)),
                m.MultiplyPoint(new Vector3(offset.x + hx, offset.y + hy)),
                m.MultiplyPoint(new Vector3(offset.x - hx, offset.y + hy)) };
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal Vector2 Center() { return transform.TransformPoint(offset); }

        internal float WorldRadius()
        {
            Vector3 s = transform.lossyScale;
            return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
        }
    }

    public static class LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "NetLayerH", "NetLayerV", "NetLayer45", "NetLayer135" };

        public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
    }

    public static class Physics2D
    {
        internal static Dictionary<(int, int), (Collider2D, Collider2D)> pairs = new Dictionary<(int, int), (Collider2D, Collider2D)>();

        /// <summary>
        /// Tests overlap at the moment of the call, against every enabled collider; Unity instead
        /// reads the contacts from the last physics step. Unity also gives layerMask a default of
        /// all layers, which this stub lacks.
        /// </summary>
        public static bool IsTouchingLayers(Collider2D collider, int layerMask)
        {
            foreach (Collider2D other in Colliders())
                if (other != collider && (layerMask & (1 << other.gameObject.layer)) != 0 && Overlap(collider, other))
                    return true;
            return false;
        }

        static List<Collider2D> Colliders()
        {
            List<Collider2D> all = new List<Collider2D>();
            foreach (GameObject go in Engine.Objects())
                foreach (Component c in go.components)
                    if (c is Collider2D && ((Collider2D)c).enabled)
                        all.Add((Collider2D)c);
            return all;
        }

        /// <summary>
        /// Bodies move by their velocity alone, with no gravity, drag or collision response. Unity
        /// pulls a dynamic body down with gravity by default and pushes solid colliders apart.
        /// </summary>
        internal static void Step(float dt)
        {
            foreach (GameObject go in Engine.Objects())
            {
                Rigidbody2D rb = go.GetComponent<Rigidbody2D>();
                if (rb == null)
                    continue;
                Vector2 pos = go.transform.position;
                if (rb.hasMove)
                {
                    rb.hasMove = false;
                    rb.velocity = (rb.moveTarget - pos) / dt;
                }
                pos = pos + rb.velocity * dt;
                go.transform.position = new Vector3(pos.x, pos.y, go.transform.position.z);
            }

            List<Collider2D> all = Colliders();
            Rigidbody2D[] bodies = all.ConvertAll(c => c.attachedRigidbody).ToArray();
            Dictionary<(int, int), (Collider2D, Collider2D)> now = new Dictionary<(int, int), (Collider2D, Collider2D)>();
            for (int i = 0; i < all.Count; i++)
            {
                if (bodies[i] == null)
                    continue;
                for (int j = 0; j < all.Count; j++)
                {
                    if (i == j || (bodies[j] != null && j < i) || bodies[i] == bodies[j])
                        continue;
                    if (Overlap(all[i], all[j]))
                        now[all[i].id < all[j].id ? (all[i].id, all[j].id) : (all[j].id, all[i].id)] = (all[i], all[j]);
                }
            }
            // Every overlapping pair gets trigger messages, as there is no isTrigger flag. Unity
            // sends OnCollisionEnter2D and OnCollisionExit2D instead when neither collider is a
            // trigger.
            foreach (KeyValuePair<(int, int), (Collider2D, Collider2D)> pair in now)
                if (!pairs.ContainsKey(pair.Key))
                    Send("OnTriggerEnter2D", pair.Value);
            foreach (KeyValuePair<(int, int), (Collider2D, Collider2D)> pair in pairs)
                if (!now.ContainsKey(pair.Key) && pair.Value.Item1 && pair.Value.Item2)
                    Send("OnTriggerExit2D", pair.Value);
            pairs = now;
        }

        static void Send(string message, (Collider2D, Collider2D) pair)
        {
            pair.Item1.gameObject.SendMessage(message, pair.Item2, SendMessageOptions.DontRequireReceiver);
            pair.Item2.gameObject.SendMessage(message, pair.Item1, SendMessageOptions.DontRequireReceiver);
        }

        internal static bool Overlap(Collider2D a, Collider2D b)
        {
            CircleCollider2D ca = a as CircleCollider2D, cb = b as CircleCollider2D;
            if (ca != null && cb != null)
            {
                float r = ca.WorldRadius() + cb.WorldRadius();
                return (ca.Center() - cb.Center()).sqrMagnitude < r * r;
            }
            if (ca != null)
                return CircleTouchesBox(ca, ((BoxCollider2D)b).Corners());
            if (cb != null)
                return CircleTouchesBox(cb, ((BoxCollider2D)a).Corners());
            return BoxesOverlap(((BoxCollider2D)a).Corners(), ((BoxCollider2D)b).Corners());
        }

        static bool CircleTouchesBox(CircleCollider2D circle, Vector2[] box)
        {
            Vector2 c = circle.Center();
            float r = circle.WorldRadius();
            int left = 0;
            for (int i = 0; i < 4; i++)
            {
                Vector2 p = box[i], q = box[(i + 1) % 4];
                Vector2 e = q - p;
                if (Cross(e, c - p) > 0)
                    left++;
                float t = Math.Clamp(Dot(c - p, e) / Math.Max(e.sqrMagnitude, 1e-12f), 0f, 1f);
                if ((p + e * t - c).sqrMagnitude < r * r)
                    return true;
            }
            return left == 0 || left == 4;
        }

        /// <summary>Separating axes: the edge normals of both boxes.</summary>
        static bool BoxesOverlap(Vector2[] a, Vector2[] b)
        {
            foreach (Vector2[] box in new[] { a, b })
            {
                for (int i = 0; i < 2; i++)
                {
                    Vector2 e = box[i + 1] - box[i];
                    Vector2 axis = new Vector2(-e.y, e.x);
                    float aMin, aMax, bMin, bMax;
                    Project(a, axis, out aMin, out aMax);
                    Project(b, axis, out bMin, out bMax);
                    if (aMax <= bMin || bMax <= aMin)
                        return false;
                }
            }
            return true;
        }

        static void Project(Vector2[] box, Vector2 axis, out float min, out float max)
        {
            min = float.MaxValue;
            max = float.MinValue;
            foreach (Vector2 p in box)
            {
                float d = Dot(p, axis);
                min = Math.Min(min, d);
                max = Math.Max(max, d);
            }
        }

        static float Dot(Vector2 a, Vector2 b) { return a.x * b.x + a.y * b.y; }
        static float Cross(Vector2 a, Vector2 b) { return a.x * b.y - a.y * b.x; }
    }
}
