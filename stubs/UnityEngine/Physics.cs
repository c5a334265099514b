// Stand-in for the Unity engine: axis-aligned box colliders, rigidbodies and rays.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode
    {
        Acceleration
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float drag;
        Vector3 acceleration;

        public void AddForce(Vector3 force, ForceMode mode)
        {
            acceleration += force;
        }

        internal void Move(float dt)
        {
            // No gravity is applied, unlike a Unity Rigidbody, which uses gravity by default.
            velocity = (velocity + acceleration * dt) * Mathf.Clamp01(1f - drag * dt);
            acceleration = Vector3.zero;
            transform.position += velocity * dt;
        }
    }

    // A box of the given size about its transform's position.
    public class Collider : Component
    {
        public bool isTrigger;
        public Vector3 size = new Vector3(1f, 1f, 1f);
    }

    public struct ContactPoint
    {
        public Vector3 normal;
    }

    public class Collision
    {
        public ContactPoint[] contacts;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Collider collider;
    }

    public static class Physics
    {
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        /// <summary>
        /// A layerMask of -1 takes every layer, where Unity's default mask skips the Ignore Raycast
        /// layer.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask = -1)
        {
            hitInfo = new RaycastHit();
            float nearest = maxDistance;
            foreach (Collider c in Object.FindObjectsOfType<Collider>().Where(c => (layerMask & 1 << c.gameObject.layer) != 0))
            {
                // Boxes stay axis-aligned and unscaled whatever the transform's rotation or scale,
                // unlike Unity's box colliders.
                Vector3 low = c.transform.position - c.size * 0.5f, high = low + c.size;
                float enter = 0f, exit = nearest;
                int inside = 0;
                for (int i = 0; i < 3; i++)
                {
                    if (origin[i] > low[i] && origin[i] < high[i]) inside++;
                    if (direction[i] == 0f)
                    {
                        if (origin[i] < low[i] || origin[i] > high[i]) exit = -1f;
                        continue;
                    }
                    float a = (low[i] - origin[i]) / direction[i], b = (high[i] - origin[i]) / direction[i];
                    enter = System.Math.Max(enter, System.Math.Min(a, b));
                    exit = System.Math.Min(exit, System.Math.Max(a, b));
                }
                if (inside == 3 || enter > exit) continue;
                nearest = enter;
                hitInfo = new RaycastHit { point = origin + direction * enter, collider = c };
            }
            return hitInfo.collider != null;
        }

        // Moves each rigidbody, then sends the overlaps that begin: to triggers as OnTriggerEnter, between
        // solids as OnCollisionEnter, pushing the rigidbody back out.
        internal static void Step(float dt)
        {
            var now = new HashSet<(Collider, Collider)>();
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
            {
                body.Move(dt);
                Collider own = body.GetComponent<Collider>();
                foreach (Collider other in Object.FindObjectsOfType<Collider>().Where(c => c != own))
                {
                    Vector3 push = Vector3.zero;
                    float least = float.MaxValue;
                    Vector3 a = own.transform.position, b = other.transform.position;
                    for (int i = 0; i < 3 && least > 0f; i++)
                    {
                        float depth = (own.size[i] + other.size[i]) * 0.5f - Mathf.Abs(a[i] - b[i]);
                        if (depth >= least) continue;
                        least = depth;
                        float d = a[i] < b[i] ? -depth : depth;
                        push = new Vector3(i == 0 ? d : 0f, i == 1 ? d : 0f, i == 2 ? d : 0f);
                    }
                    if (least <= 0f) continue;
                    bool begins = now.Add((own, other)) && !touching.Contains((own, other));
                    if (own.isTrigger || other.isTrigger)
                    {
                        // Only the rigidbody's object gets the message, whereas Unity sends
                        // OnTriggerEnter and OnCollisionEnter to both objects.
                        if (begins) PlayerLoop.Send(body.gameObject, "OnTriggerEnter", other);
                        continue;
                    }
                    Vector3 normal = push.normalized;
                    body.transform.position += push;
                    float into = Vector3.Dot(body.velocity, normal);
                    if (into < 0f) body.velocity -= normal * into;
                    if (begins) PlayerLoop.Send(body.gameObject, "OnCollisionEnter", new Collision { contacts = new[] { new ContactPoint { normal = normal } } });
                }
            }
            touching = now;
        }
    }
}
