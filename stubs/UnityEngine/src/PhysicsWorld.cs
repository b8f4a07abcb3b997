// Stand-in for the Unity engine: the 2D physics step. Forces and drag, then motion in sub-steps
// short enough that no shape passes through another; overlaps are pushed apart with bounciness,
// and each pair that starts or stops touching raises Enter/Exit on the scripts of both sides.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    internal sealed class Shape
    {
        public bool IsCircle;
        public Vector2 Center;
        public float Radius;
        public Vector2[] Points;
        public float MinX, MinY, MaxX, MaxY;

        public static Shape Circle(Vector2 center, float radius)
        {
            return new Shape { IsCircle = true, Center = center, Radius = radius, MinX = center.x - radius, MaxX = center.x + radius, MinY = center.y - radius, MaxY = center.y + radius };
        }

        /// <summary>
        /// A convex polygon, or a segment with two points.
        /// </summary>
        public static Shape Polygon(params Vector2[] points)
        {
            return new Shape { Points = points, Center = points.Aggregate(Vector2.zero, (a, b) => a + b) / points.Length, MinX = points.Min(p => p.x), MaxX = points.Max(p => p.x), MinY = points.Min(p => p.y), MaxY = points.Max(p => p.y) };
        }

        /// <summary>
        /// Half the thinnest width: how far the shape may move in one sub-step.
        /// </summary>
        public float Extent { get { return IsCircle ? Radius : Points.Length < 3 ? float.PositiveInfinity : Math.Min(MaxX - MinX, MaxY - MinY) / 2; } }

        public void Translate(Vector2 d)
        {
            Center += d;
            MinX += d.x; MaxX += d.x; MinY += d.y; MaxY += d.y;
            if (Points != null)
            {
                for (int i = 0; i < Points.Length; i++)
                    Points[i] += d;
            }
        }

        public bool Near(Shape other, float margin)
        {
            return MinX - margin <= other.MaxX && other.MinX - margin <= MaxX && MinY - margin <= other.MaxY && other.MinY - margin <= MaxY;
        }
    }

    internal static class PhysicsWorld
    {
        private const float k_Skin = 0.01f;
        private const float k_BounceThreshold = 0.5f;
        internal static readonly bool[,] s_IgnoredLayers = new bool[32, 32];
        internal static readonly HashSet<(Collider2D, Collider2D)> s_IgnoredPairs = new HashSet<(Collider2D, Collider2D)>();
        private static Dictionary<(Collider2D, Collider2D), bool> s_Contacts = new Dictionary<(Collider2D, Collider2D), bool>();

        private sealed class Body
        {
            public Rigidbody2D Rigidbody;
            public Vector2 Position;
            public Vector2 Velocity;
            public float InverseMass;
            public bool Dynamic;
            public readonly List<Entry> Entries = new List<Entry>();

            public void Move(Vector2 d)
            {
                Position += d;
                foreach (var entry in Entries)
                    entry.Shapes.ForEach(s => s.Translate(d));
            }
        }

        private sealed class Entry
        {
            public Collider2D Collider;
            public Body Body;
            public List<Shape> Shapes;
        }

        internal static (Collider2D, Collider2D) Key(Collider2D a, Collider2D b)
        {
            return a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
        }

        internal static void Reset()
        {
            Array.Clear(s_IgnoredLayers, 0, s_IgnoredLayers.Length);
            s_IgnoredPairs.Clear();
            s_Contacts.Clear();
        }

        internal static void Step(float dt)
        {
            var bodies = new Dictionary<Rigidbody2D, Body>();
            var entries = new List<Entry>();
            foreach (var go in PlayerLoop.Objects.Where(x => x.activeInHierarchy))
            {
                foreach (var rb in go.GetComponents<Rigidbody2D>())
                    bodies[rb] = NewBody(rb, dt);
            }
            foreach (var go in PlayerLoop.Objects.Where(x => x.activeInHierarchy))
            {
                foreach (var c in go.GetComponents<Collider2D>().Where(x => x.enabled))
                {
                    var rb = c.attachedRigidbody;
                    var entry = new Entry { Collider = c, Body = rb == null ? null : bodies[rb], Shapes = c.WorldShapes() };
                    if (entry.Body != null)
                        entry.Body.Entries.Add(entry);
                    entries.Add(entry);
                }
            }

            var pairs = new List<(Entry, Entry, bool)>();
            for (int i = 0; i < entries.Count; i++)
            {
                for (int j = i + 1; j < entries.Count; j++)
                {
                    Entry a = entries[i], b = entries[j];
                    bool trigger = a.Collider.isTrigger || b.Collider.isTrigger;
                    if (a.Body == b.Body || s_IgnoredLayers[a.Collider.gameObject.layer, b.Collider.gameObject.layer] || s_IgnoredPairs.Contains(Key(a.Collider, b.Collider)))
                        continue;
                    if (trigger || (a.Body != null && a.Body.Dynamic) || (b.Body != null && b.Body.Dynamic))
                        pairs.Add((a, b, trigger));
                }
            }

            // Sub-steps: no body moves more than half its thinnest shape in one, so nothing tunnels.
            int steps = 1;
            foreach (var body in bodies.Values)
            {
                float extent = body.Entries.SelectMany(e => e.Shapes).Select(s => s.Extent).DefaultIfEmpty(float.PositiveInfinity).Min();
                steps = Math.Max(steps, (int)Math.Ceiling(body.Velocity.magnitude * dt / (extent / 2)));
            }
            steps = Math.Min(steps, 256);
            var touching = new Dictionary<(Collider2D, Collider2D), bool>();
            for (int s = 0; s < steps; s++)
            {
                foreach (var body in bodies.Values)
                    body.Move(body.Velocity * (dt / steps));
                foreach (var (a, b, trigger) in pairs)
                {
                    foreach (var sa in a.Shapes)
                    {
                        foreach (var sb in b.Shapes)
                        {
                            if (!sa.Near(sb, k_Skin))
                                continue;
                            Vector2 normal;
                            float depth = Test(sa, sb, out normal);
                            if (depth > 0 || (!trigger && depth > -k_Skin))
                                touching[Key(a.Collider, b.Collider)] = trigger;
                            if (depth > 0 && !trigger)
                                Resolve(a, b, normal, depth);
                        }
                    }
                }
            }

            foreach (var body in bodies.Values)
            {
                var rb = body.Rigidbody;
                if (body.Dynamic && rb.m_MoveTarget == null)
                    rb.m_Velocity = body.Velocity;
                if (rb.bodyType != RigidbodyType2D.Static)
                    rb.transform.position = new Vector3(body.Position.x, body.Position.y, rb.transform.position.z);
                rb.m_MoveTarget = null;
            }

            var before = s_Contacts;
            s_Contacts = touching;
            // Only Enter and Exit are raised; Unity also sends OnCollisionStay2D and
            // OnTriggerStay2D on each step that a pair stays in contact.
            foreach (var pair in touching.Where(p => !before.ContainsKey(p.Key)))
                Notify(pair.Key, pair.Value, "Enter");
            foreach (var pair in before.Where(p => !touching.ContainsKey(p.Key)))
                Notify(pair.Key, pair.Value, "Exit");
        }

        internal static RaycastHit2D[] CircleCast(Vector2 origin, float radius, Vector2 direction, float distance)
        {
            var end = origin + direction * distance;
            var sweep = Shape.Circle(origin, radius);
            sweep.MinX = Math.Min(origin.x, end.x) - radius; sweep.MaxX = Math.Max(origin.x, end.x) + radius;
            sweep.MinY = Math.Min(origin.y, end.y) - radius; sweep.MaxY = Math.Max(origin.y, end.y) + radius;
            var hits = new List<RaycastHit2D>();
            foreach (var go in PlayerLoop.Objects.Where(x => x.activeInHierarchy))
            {
                foreach (var c in go.GetComponents<Collider2D>().Where(x => x.enabled))
                {
                    var shape = c.WorldShapes().FirstOrDefault(s => s.Near(sweep, 0) && Swept(s, origin, end, radius));
                    if (shape != null)
                        hits.Add(new RaycastHit2D { collider = c, rigidbody = c.attachedRigidbody, distance = Math.Max(0, Vector2.Dot(shape.Center - origin, direction)) });
                }
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        private static Body NewBody(Rigidbody2D rb, float dt)
        {
            var body = new Body { Rigidbody = rb, Position = rb.transform.position, Dynamic = rb.bodyType == RigidbodyType2D.Dynamic };
            if (body.Dynamic)
            {
                body.InverseMass = 1 / rb.mass;
                rb.m_Velocity = (rb.m_Velocity + rb.m_Force * (dt / rb.mass)) * (1 / (1 + rb.drag * dt));
                // Angular velocity is only damped here, and no step turns a body or its shapes;
                // Unity integrates rotation for dynamic bodies and changes their spin at contacts.
                rb.m_AngularVelocity *= 1 / (1 + rb.angularDrag * dt);
                body.Velocity = rb.m_Velocity;
            }
            else if (rb.bodyType == RigidbodyType2D.Kinematic)
                body.Velocity = rb.m_Velocity;
            rb.m_Force = Vector2.zero;
            if (rb.m_MoveTarget != null && rb.bodyType != RigidbodyType2D.Static)
                body.Velocity = (rb.m_MoveTarget.Value - body.Position) / dt;
            return body;
        }

        private static void Resolve(Entry a, Entry b, Vector2 normal, float depth)
        {
            float ia = a.Body != null ? a.Body.InverseMass : 0, ib = b.Body != null ? b.Body.InverseMass : 0;
            if (ia + ib == 0)
                return;
            if (ia > 0)
                a.Body.Move(normal * (-depth * ia / (ia + ib)));
            if (ib > 0)
                b.Body.Move(normal * (depth * ib / (ia + ib)));
            var va = a.Body != null ? a.Body.Velocity : Vector2.zero;
            var vb = b.Body != null ? b.Body.Velocity : Vector2.zero;
            float vn = Vector2.Dot(vb - va, normal);
            if (vn >= 0)
                return;
            float bounce = -vn < k_BounceThreshold ? 0 : Math.Max(Bounciness(a.Collider), Bounciness(b.Collider));
            // Only a normal impulse is applied, with no friction; Unity's 2D solver also applies
            // friction from the colliders' physics materials.
            float j = -(1 + bounce) * vn / (ia + ib);
            if (ia > 0)
                a.Body.Velocity -= normal * (j * ia);
            if (ib > 0)
                b.Body.Velocity += normal * (j * ib);
        }

        private static float Bounciness(Collider2D c) { return c.sharedMaterial != null ? c.sharedMaterial.bounciness : 0; }

        private static void Notify((Collider2D, Collider2D) pair, bool trigger, string phase)
        {
            var (a, b) = pair;
            // When either collider is destroyed, neither side gets Exit; Unity, with
            // Physics2D.callbacksOnDisable on by default, still sends it.
            if (a.m_Destroyed || b.m_Destroyed)
                return;
            string message = (trigger ? "OnTrigger" : "OnCollision") + phase + "2D";
            Deliver(a, b, message, trigger);
            Deliver(b, a, message, trigger);
        }

        /// <summary>
        /// To the scripts on the collider's object and on its body's object.
        /// </summary>
        private static void Deliver(Collider2D self, Collider2D other, string message, bool trigger)
        {
            var otherBody = other.attachedRigidbody;
            object arg = trigger ? (object)other : new Collision2D { collider = other, otherCollider = self, rigidbody = otherBody, gameObject = otherBody != null ? otherBody.gameObject : other.gameObject };
            var body = self.attachedRigidbody;
            var targets = body != null && body.gameObject != self.gameObject ? new[] { self.gameObject, body.gameObject } : new[] { self.gameObject };
            foreach (var go in targets)
            {
                foreach (var mb in go.GetComponents<MonoBehaviour>())
                {
                    if (!mb.m_Destroyed)
                        PlayerLoop.Send(mb, message, arg);
                }
            }
        }

        /// <summary>
        /// Penetration depth (negative: the gap) and the normal from a towards b.
        /// </summary>
        private static float Test(Shape a, Shape b, out Vector2 normal)
        {
            if (a.IsCircle && b.IsCircle)
            {
                var d = b.Center - a.Center;
                float m = d.magnitude;
                normal = m > 1e-6f ? d / m : Vector2.right;
                return a.Radius + b.Radius - m;
            }
            if (a.IsCircle || b.IsCircle)
            {
                var circle = a.IsCircle ? a : b;
                var polygon = a.IsCircle ? b : a;
                var q = Closest(polygon.Points, circle.Center);
                var d = q - circle.Center;
                float m = d.magnitude;
                bool inside = Inside(polygon.Points, circle.Center);
                // From the circle towards the polygon; from inside, out through the nearest side.
                var n = m > 1e-6f ? (inside ? -d / m : d / m) : (circle.Center - polygon.Center).normalized;
                normal = a.IsCircle ? n : -n;
                return inside ? circle.Radius + m : circle.Radius - m;
            }
            return Separating(a, b, out normal);
        }

        private static float Separating(Shape a, Shape b, out Vector2 normal)
        {
            float best = float.PositiveInfinity;
            normal = Vector2.right;
            foreach (var axis in Axes(a.Points).Concat(Axes(b.Points)))
            {
                float minA = a.Points.Min(p => Vector2.Dot(p, axis)), maxA = a.Points.Max(p => Vector2.Dot(p, axis));
                float minB = b.Points.Min(p => Vector2.Dot(p, axis)), maxB = b.Points.Max(p => Vector2.Dot(p, axis));
                float overlap = Math.Min(maxA, maxB) - Math.Max(minA, minB);
                if (overlap < best)
                {
                    best = overlap;
                    normal = Vector2.Dot(b.Center - a.Center, axis) >= 0 ? axis : -axis;
                }
            }
            return best;
        }

        private static IEnumerable<Vector2> Axes(Vector2[] points)
        {
            int sides = points.Length < 3 ? 1 : points.Length;
            for (int i = 0; i < sides; i++)
            {
                var edge = points[(i + 1) % points.Length] - points[i];
                yield return new Vector2(-edge.y, edge.x).normalized;
            }
        }

        private static bool Inside(Vector2[] points, Vector2 p)
        {
            if (points.Length < 3)
                return false;
            int sign = 0;
            for (int i = 0; i < points.Length; i++)
            {
                var e = points[(i + 1) % points.Length] - points[i];
                float cross = e.x * (p.y - points[i].y) - e.y * (p.x - points[i].x);
                int s = Math.Sign(cross);
                if (s != 0 && sign != 0 && s != sign)
                    return false;
                if (s != 0)
                    sign = s;
            }
            return true;
        }

        private static Vector2 Closest(Vector2[] points, Vector2 p)
        {
            var best = points[0];
            int sides = points.Length < 3 ? 1 : points.Length;
            for (int i = 0; i < sides; i++)
            {
                var q = ClosestOnSegment(points[i], points[(i + 1) % points.Length], p);
                if ((q - p).sqrMagnitude < (best - p).sqrMagnitude)
                    best = q;
            }
            return best;
        }

        private static Vector2 ClosestOnSegment(Vector2 a, Vector2 b, Vector2 p)
        {
            var ab = b - a;
            float t = ab.sqrMagnitude > 0 ? Math.Clamp(Vector2.Dot(p - a, ab) / ab.sqrMagnitude, 0, 1) : 0;
            return a + ab * t;
        }

        private static bool Swept(Shape shape, Vector2 start, Vector2 end, float radius)
        {
            if (shape.IsCircle)
                return (ClosestOnSegment(start, end, shape.Center) - shape.Center).magnitude <= radius + shape.Radius;
            if (Inside(shape.Points, start))
                return true;
            int sides = shape.Points.Length < 3 ? 1 : shape.Points.Length;
            for (int i = 0; i < sides; i++)
            {
                Vector2 p = shape.Points[i], q = shape.Points[(i + 1) % shape.Points.Length];
                if (SegmentsCross(start, end, p, q) || Math.Min(Math.Min((ClosestOnSegment(p, q, start) - start).magnitude, (ClosestOnSegment(p, q, end) - end).magnitude),
                    Math.Min((ClosestOnSegment(start, end, p) - p).magnitude, (ClosestOnSegment(start, end, q) - q).magnitude)) <= radius)
                    return true;
            }
            return false;
        }

        private static bool SegmentsCross(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
        {
            float Cross(Vector2 o, Vector2 p, Vector2 q) => (p.x - o.x) * (q.y - o.y) - (p.y - o.y) * (q.x - o.x);
            return Cross(a, b, c) * Cross(a, b, d) < 0 && Cross(c, d, a) * Cross(c, d, b) < 0;
        }
    }
}
