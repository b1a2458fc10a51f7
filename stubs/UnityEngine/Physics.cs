// Stand-in for the Unity engine: rigid bodies, colliders, queries and the delivery of collisions and triggers.
// Bodies integrate gravity, drag and forces each fixed step; there is no collision solver, so a
// collision or trigger is handed in by the host or a test through Physics.Deliver*.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5,
        Impulse = 1,
        VelocityChange = 2
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezePosition = 14,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        Vector3 velocity_;
        Vector3 angularVelocity_;
        public float mass = 1f;
        public float drag = 0f;
        public float angularDrag = 0.05f;
        public bool useGravity = true;
        public bool isKinematic;
        public RigidbodyConstraints constraints;
        public bool detectCollisions = true;
        // Force and acceleration gathered since the last step, applied by Physics.Simulate.
        Vector3 pendingAcceleration;
        Vector3 pendingAngularAcceleration;
        /// <summary>
        /// Only Sleep sets this. The velocity setters, AddForce, AddForceAtPosition, MovePosition,
        /// MoveRotation and WakeUp clear it. Unlike Unity, a slow body never falls asleep on its
        /// own here, and a delivered collision does not wake a sleeping one.
        /// </summary>
        bool sleeping;

        public Vector3 velocity
        {
            get { return velocity_; }
            set { velocity_ = value; sleeping = false; }
        }

        public Vector3 angularVelocity
        {
            get { return angularVelocity_; }
            set { angularVelocity_ = value; sleeping = false; }
        }

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public Quaternion rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }

        Vector3 WorldCenterOfMass { get { return transform.position; } }

        // Moment of inertia of a solid sphere as large as the body's colliders.
        float Inertia
        {
            get
            {
                float r = 0f;
                foreach (Collider c in GetComponentsInChildren<Collider>())
                {
                    if (c.attachedRigidbody == this) r = Mathf.Max(r, c.bounds.extents.magnitude);
                }
                if (r <= 0f) r = 0.5f;
                return 0.4f * mass * r * r;
            }
        }

        public void AddForce(Vector3 force)
        {
            AddForce(force, ForceMode.Force);
        }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            sleeping = false;
            switch (mode)
            {
                case ForceMode.Force: pendingAcceleration += force / mass; break;
                case ForceMode.Acceleration: pendingAcceleration += force; break;
                case ForceMode.Impulse: velocity_ += force / mass; break;
                case ForceMode.VelocityChange: velocity_ += force; break;
            }
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
        {
            if (isKinematic) return;
            AddForce(force, mode);
            Vector3 torque = Vector3.Cross(position - WorldCenterOfMass, force);
            float inertia = Inertia;
            switch (mode)
            {
                case ForceMode.Force: pendingAngularAcceleration += torque / inertia; break;
                case ForceMode.Acceleration: pendingAngularAcceleration += torque * (mass / inertia); break;
                case ForceMode.Impulse: angularVelocity_ += torque / inertia; break;
                case ForceMode.VelocityChange: angularVelocity_ += torque * (mass / inertia); break;
            }
        }

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            AddExplosionForce(explosionForce, explosionPosition, explosionRadius, 0f, ForceMode.Force);
        }

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode = ForceMode.Force)
        {
            explosionPosition.y -= upwardsModifier;
            Vector3 away = WorldCenterOfMass - explosionPosition;
            float distance = away.magnitude;
            if (explosionRadius > 0f && distance > explosionRadius) return;
            float scale = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            Vector3 direction = distance > 0f ? away / distance : Vector3.up;
            AddForce(direction * (explosionForce * scale), mode);
        }

        public void MovePosition(Vector3 position)
        {
            sleeping = false;
            transform.position = position;
        }

        public void MoveRotation(Quaternion rot)
        {
            sleeping = false;
            transform.rotation = rot;
        }

        public void Sleep()
        {
            sleeping = true;
            velocity_ = Vector3.zero;
            angularVelocity_ = Vector3.zero;
            pendingAcceleration = Vector3.zero;
            pendingAngularAcceleration = Vector3.zero;
        }

        public void WakeUp()
        {
            sleeping = false;
        }

        public Vector3 GetPointVelocity(Vector3 worldPoint)
        {
            return velocity_ + Vector3.Cross(angularVelocity_, worldPoint - WorldCenterOfMass);
        }

        public Vector3 GetRelativePointVelocity(Vector3 relativePoint)
        {
            return GetPointVelocity(transform.TransformPoint(relativePoint));
        }

        // One fixed step: forces, gravity and drag into velocity, constraints, then the move.
        internal void Step(float dt)
        {
            if (isKinematic || sleeping) return;
            Vector3 acceleration = pendingAcceleration;
            if (useGravity) acceleration += Physics.gravity;
            velocity_ += acceleration * dt;
            velocity_ *= Mathf.Max(0f, 1f - drag * dt);
            angularVelocity_ += pendingAngularAcceleration * dt;
            angularVelocity_ *= Mathf.Max(0f, 1f - angularDrag * dt);
            pendingAcceleration = Vector3.zero;
            pendingAngularAcceleration = Vector3.zero;

            if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) velocity_.x = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) velocity_.y = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) velocity_.z = 0f;
            if ((constraints & RigidbodyConstraints.FreezeRotationX) != 0) angularVelocity_.x = 0f;
            if ((constraints & RigidbodyConstraints.FreezeRotationY) != 0) angularVelocity_.y = 0f;
            if ((constraints & RigidbodyConstraints.FreezeRotationZ) != 0) angularVelocity_.z = 0f;

            transform.position = transform.position + velocity_ * dt;
            float speed = angularVelocity_.magnitude;
            if (speed > 0f)
            {
                transform.rotation = Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, angularVelocity_ / speed) * transform.rotation;
            }
        }
    }

    public class Collider : Component
    {
        [SerializeField] bool enabled_ = true;
        public bool isTrigger;

        public bool enabled
        {
            get { return enabled_; }
            set { enabled_ = value; }
        }

        public Rigidbody attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody>(); }
        }

        // Extent of the shape in the object's own space.
        protected virtual Bounds LocalBounds()
        {
            return new Bounds(Vector3.zero, Vector3.zero);
        }

        /// <summary>
        /// Always computed from the shape and transform. Unity instead returns an empty box when
        /// the collider is disabled or its GameObject is inactive.
        /// </summary>
        public Bounds bounds
        {
            get { return Physics.WorldBounds(transform, LocalBounds()); }
        }

        internal bool IsLive
        {
            get { return this != null && enabled_ && gameObject.activeInHierarchy; }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        protected override Bounds LocalBounds()
        {
            return new Bounds(center, size);
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        protected override Bounds LocalBounds()
        {
            return new Bounds(center, Vector3.one * (radius * 2f));
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        // 0 = X, 1 = Y, 2 = Z.
        public int direction = 1;

        protected override Bounds LocalBounds()
        {
            Vector3 size = Vector3.one * (radius * 2f);
            size[direction] = Mathf.Max(height, radius * 2f);
            return new Bounds(center, size);
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        public bool convex;
        public bool inflateMesh;

        protected override Bounds LocalBounds()
        {
            if (sharedMesh != null) return sharedMesh.bounds;
            MeshFilter filter = GetComponent<MeshFilter>();
            if (filter != null && filter.sharedMesh != null) return filter.sharedMesh.bounds;
            return new Bounds(Vector3.zero, Vector3.zero);
        }
    }

    public struct ContactPoint
    {
        public Vector3 point;
        public Vector3 normal;
        public Collider thisCollider;
        public Collider otherCollider;
    }

    public class Collision
    {
        // The other side, as seen by the object that receives the message.
        public Collider collider;
        public Rigidbody rigidbody;
        public ContactPoint[] contacts = new ContactPoint[0];
        public Vector3 relativeVelocity;
        public Vector3 impulse;

        public GameObject gameObject
        {
            get { return collider != null ? collider.gameObject : null; }
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = -1;

        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        // One physics step for every live, non-kinematic body. The engine runs it after FixedUpdate.
        public static void Simulate(float step)
        {
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
            {
                if (body != null && body.gameObject.activeInHierarchy) body.Step(step);
            }
        }

        internal static Bounds WorldBounds(Transform t, Bounds local)
        {
            Vector3 min = local.min;
            Vector3 max = local.max;
            Vector3 first = t.TransformPoint(min);
            Vector3 lo = first;
            Vector3 hi = first;
            for (int i = 1; i < 8; i++)
            {
                Vector3 corner = new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z);
                Vector3 p = t.TransformPoint(corner);
                lo = Vector3.Min(lo, p);
                hi = Vector3.Max(hi, p);
            }
            return new Bounds((lo + hi) * 0.5f, hi - lo);
        }

        static List<Collider> Candidates(int layerMask)
        {
            List<Collider> found = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (c.IsLive && (layerMask & (1 << c.gameObject.layer)) != 0) found.Add(c);
            }
            return found;
        }

        // Slab test of a ray against an axis-aligned box. A ray that starts inside the box does not hit it.
        static bool RayBox(Vector3 origin, Vector3 dir, Bounds b, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Vector3 min = b.min;
            Vector3 max = b.max;
            float tNear = float.NegativeInfinity;
            float tFar = float.PositiveInfinity;
            int nearAxis = -1;
            float nearSign = 0f;
            for (int axis = 0; axis < 3; axis++)
            {
                float o = origin[axis];
                float d = dir[axis];
                if (Mathf.Abs(d) < 1e-8f)
                {
                    if (o < min[axis] || o > max[axis]) return false;
                    continue;
                }
                float t1 = (min[axis] - o) / d;
                float t2 = (max[axis] - o) / d;
                float sign = -1f;
                if (t1 > t2)
                {
                    float swap = t1; t1 = t2; t2 = swap;
                    sign = 1f;
                }
                if (t1 > tNear)
                {
                    tNear = t1;
                    nearAxis = axis;
                    nearSign = sign;
                }
                tFar = Mathf.Min(tFar, t2);
                if (tNear > tFar) return false;
            }
            if (nearAxis < 0 || tNear < 0f) return false;
            distance = tNear;
            normal[nearAxis] = nearSign;
            return true;
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero) return hits.ToArray();
            foreach (Collider c in Candidates(layerMask))
            {
                float distance;
                Vector3 normal;
                // Each collider is tested by its world-space axis-aligned bounding box, not its
                // real shape, unlike Unity. A sphere, capsule or rotated box can therefore be hit
                // in the corners of its box, and the normal is always along a world axis.
                if (RayBox(origin, dir, c.bounds, out distance, out normal) && distance <= maxDistance)
                {
                    RaycastHit hit = new RaycastHit();
                    hit.collider = c;
                    hit.distance = distance;
                    hit.point = origin + dir * distance;
                    hit.normal = normal;
                    hits.Add(hit);
                }
            }
            return hits.ToArray();
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            bool any = false;
            foreach (RaycastHit hit in RaycastAll(origin, direction, maxDistance, layerMask))
            {
                if (!any || hit.distance < hitInfo.distance)
                {
                    hitInfo = hit;
                    any = true;
                }
            }
            return any;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            List<Collider> found = new List<Collider>();
            foreach (Collider c in Candidates(layerMask))
            {
                Bounds b = c.bounds;
                Vector3 closest = Vector3.Max(b.min, Vector3.Min(b.max, position));
                // Distance is measured to the closest point of the collider's bounding box, so
                // this reports more overlaps than Unity's shape-exact test near the corners of
                // spheres, capsules and rotated boxes.
                if ((closest - position).sqrMagnitude <= radius * radius) found.Add(c);
            }
            return found.ToArray();
        }

        // ---- Delivery of contacts by the host or a test (the engine's solver is not rebuilt) ----

        static bool CanTouch(Collider a, Collider b)
        {
            // Unity raises contact messages only when a Rigidbody takes part, and keeps trigger
            // messages apart from collision messages. Here neither a body nor isTrigger is
            // checked, so any two live colliders can be sent either kind of message.
            if (a == null || b == null || !a.IsLive || !b.IsLive) return false;
            Rigidbody ra = a.attachedRigidbody;
            Rigidbody rb = b.attachedRigidbody;
            if (ra != null && !ra.detectCollisions) return false;
            if (rb != null && !rb.detectCollisions) return false;
            return true;
        }

        // Sends a message to a collider's object and, if different, to its body's object.
        static void Send(Collider receiver, string message, object argument)
        {
            if (receiver == null) return;
            GameObject own = receiver.gameObject;
            own.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
            Rigidbody body = receiver.attachedRigidbody;
            if (body != null && body.gameObject != own)
            {
                body.gameObject.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
            }
        }

        static float InverseMass(Rigidbody body)
        {
            return body == null || body.isKinematic || body.mass <= 0f ? 0f : 1f / body.mass;
        }

        // The collision as `self` sees it; `normal` points from the other side toward self.
        static Collision Build(Collider self, Collider other, Vector3 point, Vector3 normal)
        {
            Rigidbody selfBody = self.attachedRigidbody;
            Rigidbody otherBody = other.attachedRigidbody;
            Vector3 selfVelocity = selfBody != null ? selfBody.GetPointVelocity(point) : Vector3.zero;
            Vector3 otherVelocity = otherBody != null ? otherBody.GetPointVelocity(point) : Vector3.zero;

            Collision collision = new Collision();
            collision.collider = other;
            collision.rigidbody = otherBody;
            collision.relativeVelocity = otherVelocity - selfVelocity;

            // The impulse that would stop the two sides closing along the normal.
            float closing = Vector3.Dot(selfVelocity - otherVelocity, normal);
            float inverseMass = InverseMass(selfBody) + InverseMass(otherBody);
            collision.impulse = closing < 0f && inverseMass > 0f ? normal * (-closing / inverseMass) : Vector3.zero;

            ContactPoint contact = new ContactPoint();
            contact.point = point;
            contact.normal = normal;
            contact.thisCollider = self;
            contact.otherCollider = other;
            collision.contacts = new ContactPoint[] { contact };
            return collision;
        }

        static bool DeliverCollisionMessage(string message, Collider a, Collider b, Vector3 point, Vector3 normal)
        {
            if (!CanTouch(a, b)) return false;
            Vector3 n = normal.normalized;
            Collision forA = Build(a, b, point, n);
            Collision forB = Build(b, a, point, -n);
            Send(a, message, forA);
            Send(b, message, forB);
            return true;
        }

        /// <summary>
        /// Delivers OnCollisionEnter to both sides. `normal` points from b toward a; b receives it reversed.
        /// Returns false, sending nothing, when either collider is disabled or inactive or its body
        /// does not detect collisions.
        /// </summary>
        public static bool DeliverCollision(Collider a, Collider b, Vector3 point, Vector3 normal)
        {
            return DeliverCollisionMessage("OnCollisionEnter", a, b, point, normal);
        }

        public static bool DeliverCollisionStay(Collider a, Collider b, Vector3 point, Vector3 normal)
        {
            return DeliverCollisionMessage("OnCollisionStay", a, b, point, normal);
        }

        public static bool DeliverCollisionExit(Collider a, Collider b)
        {
            if (a == null || b == null) return false;
            Collision forA = Build(a, b, a.bounds.center, Vector3.zero);
            Collision forB = Build(b, a, b.bounds.center, Vector3.zero);
            forA.contacts = new ContactPoint[0];
            forB.contacts = new ContactPoint[0];
            Send(a, "OnCollisionExit", forA);
            Send(b, "OnCollisionExit", forB);
            return true;
        }

        static bool DeliverTriggerMessage(string message, Collider trigger, Collider other)
        {
            if (!CanTouch(trigger, other)) return false;
            Send(trigger, message, other);
            Send(other, message, trigger);
            return true;
        }

        /// <summary>Delivers OnTriggerEnter: the trigger's side gets `other`, the other side gets `trigger`.</summary>
        public static bool DeliverTrigger(Collider trigger, Collider other)
        {
            return DeliverTriggerMessage("OnTriggerEnter", trigger, other);
        }

        public static bool DeliverTriggerStay(Collider trigger, Collider other)
        {
            return DeliverTriggerMessage("OnTriggerStay", trigger, other);
        }
    }
}
