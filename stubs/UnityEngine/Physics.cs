// Stand-in for Unity's API, written for this game's calls: sphere colliders only. Rays, overlaps and trigger
// enter/exit are worked out; wheels, bodies and velocities are not simulated (the host moves bodies).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal Vector3 worldCenter => transform.TransformPoint(center);
        internal bool live => !destroyed && enabled && gameObject.activeInHierarchy;
    }

    public class WheelCollider : Collider
    {
        public float motorTorque;
        public float brakeTorque;
        public float steerAngle;

        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            pos = transform.position;
            quat = transform.rotation;
        }
    }

    public class Rigidbody : Component
    {
        public float mass = 1;
        public Vector3 centerOfMass;
        public bool isKinematic;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Collider collider;
        public float distance;
    }

    // Built by the host when two objects collide.
    public class Collision
    {
        public GameObject gameObject;
        public Collider collider;
        public Vector3 relativeVelocity;
    }

    public static class Physics
    {
        internal static readonly HashSet<(SphereCollider, SphereCollider)> touching = new HashSet<(SphereCollider, SphereCollider)>();

        public static void IgnoreCollision(Collider collider1, Collider collider2) { }

        // The nearest live sphere that the ray enters within maxDistance; a sphere holding the origin is not hit.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            Vector3 d = direction.normalized;
            bool hit = false;
            foreach (SphereCollider s in Engine.spheres)
            {
                if (!s.live) continue;
                Vector3 toCenter = s.worldCenter - origin;
                float along = Vector3.Dot(toCenter, d);
                float squaredMiss = Vector3.Dot(toCenter, toCenter) - along * along;
                if (toCenter.magnitude <= s.radius || along < 0 || squaredMiss > s.radius * s.radius) continue;
                float distance = along - (float)Math.Sqrt(s.radius * s.radius - squaredMiss);
                if (distance > maxDistance || (hit && distance >= hitInfo.distance)) continue;
                hit = true;
                hitInfo = new RaycastHit { point = origin + d * distance, collider = s, distance = distance };
            }
            return hit;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            List<Collider> found = new List<Collider>();
            foreach (SphereCollider s in Engine.spheres)
                if (s.live && Vector3.Distance(s.worldCenter, position) < s.radius + radius) found.Add(s);
            return found.ToArray();
        }

        // After FixedUpdate: a trigger sphere and a body sphere (with a Rigidbody on it or above) that start or stop
        // overlapping send OnTriggerEnter / OnTriggerExit to the trigger object's scripts.
        internal static void checkTriggers()
        {
            List<SphereCollider> live = Engine.spheres.FindAll(s => s.live);
            List<SphereCollider> bodies = live.FindAll(s => !s.isTrigger && s.GetComponentInParent<Rigidbody>() != null);
            HashSet<(SphereCollider, SphereCollider)> now = new HashSet<(SphereCollider, SphereCollider)>();
            foreach (SphereCollider trigger in live)
                if (trigger.isTrigger)
                    foreach (SphereCollider body in bodies)
                        if (body.gameObject != trigger.gameObject
                            && Vector3.Distance(trigger.worldCenter, body.worldCenter) < trigger.radius + body.radius)
                            now.Add((trigger, body));
            foreach ((SphereCollider trigger, SphereCollider body) in now)
                if (!touching.Contains((trigger, body))) trigger.gameObject.SendMessage("OnTriggerEnter", body);
            foreach ((SphereCollider trigger, SphereCollider body) in touching)
                if (!now.Contains((trigger, body)) && trigger.live && body.live) trigger.gameObject.SendMessage("OnTriggerExit", body);
            touching.Clear();
            touching.UnionWith(now);
        }
    }
}
