// Stand-in for the Unity engine's physics. No physics engine: a non-kinematic body moves by its
// velocity, which dies away as on the ground; no gravity, no collisions. Raycasts hit the boxes
// around enabled colliders on the mask's layers.
using System;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
        public bool useGravity = true;
        public RigidbodyConstraints constraints;

        /// <summary>A force over one fixed step, as Unity's default force mode.</summary>
        public void AddForce(Vector3 force) => velocity += force * Time.fixedDeltaTime;

        internal void Step(float dt)
        {
            if (isKinematic) return;
            Vector3 move = velocity * dt;
            if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) move.x = 0;
            if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) move.y = 0;
            if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) move.z = 0;
            transform.position += move;
            // Velocity loses 3 × dt of itself every step, whatever the body's settings, unlike
            // Unity, where a body's drag is 0 by default.
            velocity *= Math.Max(0f, 1f - 3f * dt);
            if (velocity.sqrMagnitude < 0.0025f) velocity = Vector3.zero;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        internal virtual Vector3 Extents => Vector3.zero;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = new Vector3(1, 1, 1);
        internal override Vector3 Extents => size / 2f;
    }

    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f, height = 2f;
        internal override Vector3 Extents => new Vector3(radius, height / 2f, radius);
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, float maxDistance, int layerMask)
        {
            foreach (var o in EngineLoop.Objects)
            {
                if (!o.activeInHierarchy || (layerMask & (1 << o.layer)) == 0) continue;
                foreach (var c in o.components)
                    if (c is Collider collider && collider.enabled && Hits(ray, collider, maxDistance)) return true;
            }
            return false;
        }

        static bool Hits(Ray ray, Collider c, float maxDistance)
        {
            Vector3 mid = c.transform.position, e = c.Extents;
            // A box that holds the ray's origin counts as hit because near starts at 0, unlike
            // Unity, which does not report colliders the ray starts inside.
            float near = 0f, far = maxDistance;
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] lo = { mid.x - e.x, mid.y - e.y, mid.z - e.z }, hi = { mid.x + e.x, mid.y + e.y, mid.z + e.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-6f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) return false;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
                if (near > far) return false;
            }
            return true;
        }
    }
}
