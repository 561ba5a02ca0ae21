// Stand-in for Unity physics: Rigidbody integration, box colliders, raycasts, trigger and collision messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public class Rigidbody : Component
    {
        float m = 1;
        public float drag, angularDrag = 0.05f, maxAngularVelocity = 7;
        public bool useGravity = true, isKinematic, freezeRotation, detectCollisions = true;
        Vector3 vel, angVel, com, inertia;
        bool inertiaSet;
        [NonSerialized] bool sleeping;
        [NonSerialized] Vector3 accel, angAccel;

        public float mass { get => m; set => m = Math.Max(value, 1e-7f); }
        public Vector3 velocity { get => vel; set { vel = value; sleeping = false; } }
        public Vector3 angularVelocity { get => angVel; set { angVel = value; sleeping = false; } }
        public Vector3 centerOfMass { get => com; set => com = value; }
        public Vector3 worldCenterOfMass => transform.position + transform.rotation * com;
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        /// <summary>
        /// This stub moves the transform at once; in Unity, MovePosition and MoveRotation on a body
        /// take effect during the next physics update and interpolate for kinematic bodies.
        /// </summary>
        public void MovePosition(Vector3 p) => transform.position = p;
        public void MoveRotation(Quaternion q) => transform.rotation = q;
        /// <summary>Diagonal inertia of the box spanned by the body's colliders (a unit cube without colliders).</summary>
        public Vector3 inertiaTensor
        {
            get
            {
                if (inertiaSet) return inertia;
                var cols = go.GetComponentsInChildren<Collider>().Where(c => c.attachedRigidbody == this).ToArray();
                var s = Vector3.one;
                if (cols.Length > 0) { var b = cols[0].bounds; foreach (var c in cols) b.Encapsulate(c.bounds); s = Vector3.Max(b.size, Vector3.one * 0.01f); }
                return m / 12f * new Vector3(s.y * s.y + s.z * s.z, s.x * s.x + s.z * s.z, s.x * s.x + s.y * s.y);
            }
            set { inertia = value; inertiaSet = true; }
        }

        public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force)
        {
            sleeping = false;
            switch (mode)
            {
                case ForceMode.Force: accel += f / m; break;
                case ForceMode.Acceleration: accel += f; break;
                case ForceMode.Impulse: vel += f / m; break;
                default: vel += f; break;
            }
        }
        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddForce(new Vector3(x, y, z), mode);
        public void AddRelativeForce(Vector3 f, ForceMode mode = ForceMode.Force) => AddForce(transform.TransformDirection(f), mode);
        public void AddTorque(Vector3 t, ForceMode mode = ForceMode.Force)
        {
            sleeping = false;
            switch (mode)
            {
                case ForceMode.Force: angAccel += PerInertia(t); break;
                case ForceMode.Acceleration: angAccel += t; break;
                case ForceMode.Impulse: angVel += PerInertia(t); break;
                default: angVel += t; break;
            }
        }
        public void AddRelativeTorque(Vector3 t, ForceMode mode = ForceMode.Force) => AddTorque(transform.TransformDirection(t), mode);
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
        }
        Vector3 PerInertia(Vector3 t)
        {
            var q = transform.rotation; var i = inertiaTensor; var l = Quaternion.Inverse(q) * t;
            return q * new Vector3(l.x / i.x, l.y / i.y, l.z / i.z);
        }
        public Vector3 GetPointVelocity(Vector3 p) => vel + Vector3.Cross(angVel, p - worldCenterOfMass);
        public void Sleep() { sleeping = true; vel = angVel = accel = angAccel = Vector3.zero; }
        public void WakeUp() => sleeping = false;
        /// <summary>
        /// Bodies in this stub only sleep when Sleep is called; Unity also puts a body to sleep on
        /// its own once its energy stays below sleepThreshold.
        /// </summary>
        public bool IsSleeping() => sleeping;

        internal void Integrate(float dt)
        {
            if (isKinematic || sleeping) { accel = angAccel = Vector3.zero; return; }
            if (useGravity) accel += Physics.gravity;
            vel = (vel + accel * dt) * Mathf.Clamp01(1 - drag * dt);
            if (freezeRotation) angVel = Vector3.zero;
            else
            {
                angVel = (angVel + angAccel * dt) * Mathf.Clamp01(1 - angularDrag * dt);
                if (angVel.magnitude > maxAngularVelocity) angVel = angVel.normalized * maxAngularVelocity;
            }
            accel = angAccel = Vector3.zero;
            var t = transform;
            var p = t.position;
            float w = angVel.magnitude;
            if (w > 0)
            {
                var c = worldCenterOfMass;
                var dq = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angVel / w);
                t.rotation = dq * t.rotation;
                p = c + dq * (p - c);
            }
            t.position = p + vel * dt;
        }
    }

    public class Collider : Component
    {
        bool on = true;
        public bool enabled { get => on; set => on = value; }
        public bool isTrigger { get; set; }
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        public Rigidbody attachedRigidbody { get { for (var t = transform; t != null; t = t.par) { var r = t.go.GetComponent<Rigidbody>(); if (r != null) return r; } return null; } }
        internal bool Active => on && !ueDead && go.activeInHierarchy && !go.IsTemplate;
        /// <summary>
        /// The base cast never hits, so any collider type without an override (every one but
        /// BoxCollider here) is invisible to raycasts in this stub; Unity tests every collider
        /// shape.
        /// </summary>
        internal virtual bool Cast(Vector3 o, Vector3 d, float max, out float dist, out Vector3 normal) { dist = 0; normal = Vector3.zero; return false; }
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            if (!Active || !Cast(ray.origin, ray.direction, maxDistance, out var d, out var n)) return false;
            hitInfo = new RaycastHit(ray.GetPoint(d), n, d, this);
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        Vector3 c, s = Vector3.one;
        public Vector3 center { get => c; set => c = value; }
        public Vector3 size { get => s; set => s = value; }
        public override Bounds bounds
        {
            get
            {
                var t = transform;
                Vector3 ax = t.TransformVector(new Vector3(s.x, 0, 0)), ay = t.TransformVector(new Vector3(0, s.y, 0)), az = t.TransformVector(new Vector3(0, 0, s.z));
                return new Bounds(t.TransformPoint(c), new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z)));
            }
        }
        /// <summary>Ray against the oriented box, in the box's local space (slab test); no hit from inside.</summary>
        internal override bool Cast(Vector3 o, Vector3 d, float max, out float dist, out Vector3 normal)
        {
            dist = 0; normal = Vector3.zero;
            var t = transform;
            var sc = t.lossyScale;
            if (sc.x == 0 || sc.y == 0 || sc.z == 0) return false;
            Vector3 lo = t.InverseTransformPoint(o), ld = t.InverseTransformVector(d), mn = c - s * 0.5f, mx = c + s * 0.5f;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity, sign = 0;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(ld[i]) < 1e-12f) { if (lo[i] < mn[i] || lo[i] > mx[i]) return false; continue; }
                float t1 = (mn[i] - lo[i]) / ld[i], t2 = (mx[i] - lo[i]) / ld[i], sg = -1;
                if (t1 > t2) { (t1, t2) = (t2, t1); sg = 1; }
                if (t1 > tmin) { tmin = t1; axis = i; sign = sg; }
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            if (axis < 0 || tmin < 0 || tmin > max) return false;
            var ln = Vector3.zero;
            ln[axis] = sign / sc[axis];
            dist = tmin;
            normal = (t.rotation * ln).normalized;
            return true;
        }
    }

    public struct RaycastHit
    {
        public RaycastHit(Vector3 point, Vector3 normal, float distance, Collider collider) { this.point = point; this.normal = normal; this.distance = distance; this.collider = collider; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; }
        public Transform transform => collider?.transform;
        public Rigidbody rigidbody => collider?.attachedRigidbody;
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public Collider thisCollider { get; internal set; }
        public Collider otherCollider { get; internal set; }
        public float separation { get; internal set; }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody { get; internal set; }
        public GameObject gameObject => collider?.gameObject;
        public Transform transform => collider?.transform;
        public Vector3 relativeVelocity { get; internal set; }
        /// <summary>The momentum the step's push-out of a fixed solid took from the body (zero for two bodies, which pass through).</summary>
        public Vector3 impulse { get; internal set; }
        public ContactPoint[] contacts { get; internal set; }
        public int contactCount => contacts.Length;
        public ContactPoint GetContact(int index) => contacts[index];
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2, DefaultRaycastLayers = ~IgnoreRaycastLayer, AllLayers = ~0;
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
        static Dictionary<(int, int), (Collider a, Collider b, bool trigger)> contacts = new Dictionary<(int, int), (Collider, Collider, bool)>();
        static Dictionary<(int, int), Vector3> impulses = new Dictionary<(int, int), Vector3>();

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Raycast(origin, direction, out _, maxDistance, layerMask);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            bool any = false;
            foreach (var h in Cast(origin, direction, maxDistance, layerMask))
                if (!any || h.distance < hitInfo.distance) { hitInfo = h; any = true; }
            return any;
        }
        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Raycast(ray.origin, ray.direction, out _, maxDistance, layerMask);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => RaycastAll(ray.origin, ray.direction, maxDistance, layerMask);
        /// <summary>
        /// This stub sorts hits nearest first, whereas Unity's RaycastAll returns them in no
        /// guaranteed order.
        /// </summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Cast(origin, direction, maxDistance, layerMask).OrderBy(h => h.distance).ToArray();

        static List<RaycastHit> Cast(Vector3 o, Vector3 d, float max, int mask)
        {
            var hits = new List<RaycastHit>();
            d.Normalize();
            if (d.sqrMagnitude == 0) return hits;
            foreach (var c in Host.colliders)
                if (!c.isTrigger && c.Active && (mask & (1 << c.go.layer)) != 0 && c.Cast(o, d, max, out var dist, out var n))
                    hits.Add(new RaycastHit(o + d * dist, n, dist, c));
            return hits;
        }

        /// <summary>One fixed step: integrate bodies, then report trigger and collision contacts that began, stayed or ended.</summary>
        internal static void Step(float dt)
        {
            foreach (var rb in Host.bodies.ToArray()) if (!rb.ueDead && rb.go.activeInHierarchy && !rb.go.IsTemplate) rb.Integrate(dt);
            var cols = Host.colliders.Where(c => c.Active).ToArray();
            var rbs = cols.Select(c => c.attachedRigidbody).ToArray();
            impulses.Clear();
            for (int i = 0; i < cols.Length; i++)
                if (rbs[i] != null && !rbs[i].isKinematic && !rbs[i].IsSleeping() && cols[i] is BoxCollider box && !box.isTrigger)
                    for (int j = 0; j < cols.Length; j++)
                        if (rbs[j] == null && cols[j] is BoxCollider wall && !wall.isTrigger && box.bounds.Intersects(wall.bounds)) Separate(rbs[i], box, wall);
            var bounds = cols.Select(c => c.bounds).ToArray();
            var now = new Dictionary<(int, int), (Collider, Collider, bool)>();
            for (int i = 0; i < cols.Length; i++)
            {
                if (rbs[i] == null) continue;
                for (int j = 0; j < cols.Length; j++)
                {
                    // Two rigidbodies that overlap only get contact messages in this stub and are
                    // never pushed apart; Unity's solver resolves body-against-body contacts.
                    if (i == j || ReferenceEquals(rbs[i], rbs[j]) || (rbs[j] != null && j < i)) continue;
                    // Overlap is tested on axis-aligned world bounds in this stub, so a rotated
                    // box reports contact where only its empty bounding corners meet; Unity tests
                    // the actual collider shapes.
                    if (!bounds[i].Intersects(bounds[j]) || (cols[i].isTrigger && cols[j].isTrigger)) continue;
                    bool trig = cols[i].isTrigger || cols[j].isTrigger;
                    if (!trig && rbs[i].isKinematic && (rbs[j] == null || rbs[j].isKinematic)) continue;
                    var key = Key(cols[i], cols[j]);
                    // A box against a fixed box touches only where the step had to push it out.
                    if (!trig && rbs[j] == null && cols[i] is BoxCollider && cols[j] is BoxCollider && !impulses.ContainsKey(key)) continue;
                    now[key] = (cols[i], cols[j], trig);
                }
            }
            var old = contacts;
            contacts = now;
            foreach (var kv in now) Dispatch(kv.Value, old.ContainsKey(kv.Key) ? "Stay" : "Enter");
            foreach (var kv in old) if (!now.ContainsKey(kv.Key) && kv.Value.a.Active && kv.Value.b.Active) Dispatch(kv.Value, "Exit");
        }
        /// <summary>
        /// A moving body does not sink into a fixed solid box: the corner of its box that went deepest is pushed back out
        /// through the nearest face, and the body loses its speed into that face.
        /// </summary>
        static void Separate(Rigidbody rb, BoxCollider box, BoxCollider wall)
        {
            Transform w = wall.transform;
            Vector3 h = wall.size * 0.5f, sc = w.lossyScale, n = Vector3.zero;
            float deepest = 0;
            for (int i = 0; i < 8; i++)
            {
                var corner = box.center + Vector3.Scale(box.size * 0.5f, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1));
                Vector3 l = w.InverseTransformPoint(box.transform.TransformPoint(corner)) - wall.center, face = Vector3.zero;
                float d = float.MaxValue;
                for (int a = 0; a < 3 && d > 0; a++)
                {
                    float da = (h[a] - Math.Abs(l[a])) * Math.Abs(sc[a]);
                    if (da < d) { d = da; face = Vector3.zero; face[a] = l[a] < 0 ? -1 : 1; }
                }
                if (d > deepest) { deepest = d; n = (w.rotation * face).normalized; }
            }
            if (deepest == 0) return;
            rb.transform.position += n * deepest;
            float into = Vector3.Dot(rb.velocity, n);
            if (into < 0) rb.velocity -= n * into;
            impulses[Key(box, wall)] = -n * Math.Min(into, 0) * rb.mass;
        }
        static (int, int) Key(Collider a, Collider b) => (Math.Min(a.ueId, b.ueId), Math.Max(a.ueId, b.ueId));
        static void Dispatch((Collider a, Collider b, bool trigger) p, string phase)
        {
            if (p.trigger) { Notify(p.a, "OnTrigger" + phase, p.b); Notify(p.b, "OnTrigger" + phase, p.a); }
            else { Notify(p.a, "OnCollision" + phase, Hit(p.a, p.b)); Notify(p.b, "OnCollision" + phase, Hit(p.b, p.a)); }
        }
        static void Notify(Collider c, string message, object arg)
        {
            if (c.ueDead) return;
            Host.Send(c.go, message, arg, true, SendMessageOptions.DontRequireReceiver, false);
            var rb = c.attachedRigidbody;
            if (rb != null && rb.go != c.go) Host.Send(rb.go, message, arg, true, SendMessageOptions.DontRequireReceiver, false);
        }
        static Collision Hit(Collider self, Collider other)
        {
            Bounds a = self.bounds, b = other.bounds;
            Vector3 mn = Vector3.Max(a.min, b.min), mx = Vector3.Min(a.max, b.max), depth = mx - mn, n = Vector3.zero;
            int axis = depth.x <= depth.y && depth.x <= depth.z ? 0 : depth.y <= depth.z ? 1 : 2;
            n[axis] = a.center[axis] >= b.center[axis] ? 1 : -1;
            Rigidbody rs = self.attachedRigidbody, ro = other.attachedRigidbody;
            // This stub reports one contact, at the centre of the two bounds' overlap, with its
            // normal along the axis of least overlap; Unity reports contact points on the real
            // shapes.
            var point = new ContactPoint { point = (mn + mx) * 0.5f, normal = n, thisCollider = self, otherCollider = other, separation = -depth[axis] };
            return new Collision
            {
                collider = other, rigidbody = ro, contacts = new[] { point }, impulse = impulses.TryGetValue(Key(self, other), out var j) ? j : Vector3.zero,
                relativeVelocity = (rs != null ? rs.velocity : Vector3.zero) - (ro != null ? ro.velocity : Vector3.zero)
            };
        }
        internal static void Reset() { contacts.Clear(); impulses.Clear(); gravity = new Vector3(0, -9.81f, 0); }
    }
}
