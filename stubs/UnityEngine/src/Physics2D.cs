// Stand-in for the Unity engine: the 2D physics components and queries. The work is done in
// PhysicsWorld, stepped by PlayerLoop after each FixedUpdate.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force,
        Impulse
    }

    public enum RigidbodyType2D
    {
        Dynamic,
        Kinematic,
        Static
    }

    public partial class PhysicsMaterial2D : Object
    {
        public float bounciness;
        public float friction;
    }

    /// <summary>
    /// No gravity: the ice is seen from above. Linear drag slows a dynamic body each step.
    /// </summary>
    public partial class Rigidbody2D : Component
    {
        private float m_Mass = 1;
        private float m_Drag;
        private float m_AngularDrag = 0.05f;
        private RigidbodyType2D m_BodyType;
        [NonSerialized] internal Vector2 m_Velocity;
        [NonSerialized] internal float m_AngularVelocity;
        [NonSerialized] internal Vector2 m_Force;
        [NonSerialized] internal Vector2? m_MoveTarget;

        public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        public float angularVelocity { get { return m_AngularVelocity; } set { m_AngularVelocity = value; } }
        public float mass { get { return m_Mass; } set { m_Mass = value; } }
        public float drag { get { return m_Drag; } set { m_Drag = value; } }
        public float angularDrag { get { return m_AngularDrag; } set { m_AngularDrag = value; } }
        public RigidbodyType2D bodyType { get { return m_BodyType; } set { m_BodyType = value; } }
        public bool isKinematic { get { return m_BodyType == RigidbodyType2D.Kinematic; } set { m_BodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; } }

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        /// <summary>
        /// Force: dv = F / mass * dt at the next step. Impulse: dv = I / mass at once.
        /// </summary>
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (m_BodyType != RigidbodyType2D.Dynamic)
                return;
            if (mode == ForceMode2D.Impulse)
                m_Velocity += force / m_Mass;
            else
                m_Force += force;
        }

        /// <summary>
        /// The body moves there during the next step, pushing what it meets.
        /// </summary>
        public void MovePosition(Vector2 position) { m_MoveTarget = position; }
    }

    public abstract partial class Collider2D : Behaviour
    {
        private bool m_IsTrigger;
        private Vector2 m_Offset;
        private PhysicsMaterial2D m_Material;

        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
        public Vector2 offset { get { return m_Offset; } set { m_Offset = value; } }
        public PhysicsMaterial2D sharedMaterial { get { return m_Material; } set { m_Material = value; } }

        /// <summary>
        /// The body on this object or the nearest parent: a child collider moves with it and
        /// reports to its scripts.
        /// </summary>
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var body = t.GetComponent<Rigidbody2D>();
                    if (body != null)
                        return body;
                }
                return null;
            }
        }

        public Bounds bounds
        {
            get
            {
                var shapes = WorldShapes();
                var min = new Vector3(shapes.Min(s => s.MinX), shapes.Min(s => s.MinY), transform.position.z);
                var max = new Vector3(shapes.Max(s => s.MaxX), shapes.Max(s => s.MaxY), transform.position.z);
                return new Bounds((min + max) / 2, max - min);
            }
        }

        internal abstract List<Shape> WorldShapes();

        internal Vector2 World(Vector2 local) { return transform.TransformPoint(local + m_Offset); }
    }

    public partial class CircleCollider2D : Collider2D
    {
        private float m_Radius = 0.5f;

        public float radius { get { return m_Radius; } set { m_Radius = value; } }

        internal override List<Shape> WorldShapes()
        {
            var scale = transform.lossyScale;
            return new List<Shape> { Shape.Circle(World(Vector2.zero), m_Radius * Math.Max(Math.Abs(scale.x), Math.Abs(scale.y))) };
        }
    }

    public partial class BoxCollider2D : Collider2D
    {
        private Vector2 m_Size = Vector2.one;

        public Vector2 size { get { return m_Size; } set { m_Size = value; } }

        internal override List<Shape> WorldShapes()
        {
            float x = m_Size.x / 2, y = m_Size.y / 2;
            return new List<Shape> { Shape.Polygon(World(new Vector2(-x, -y)), World(new Vector2(x, -y)), World(new Vector2(x, y)), World(new Vector2(-x, y))) };
        }
    }

    /// <summary>
    /// A chain of segments through the points; each segment is solid from both sides.
    /// </summary>
    public partial class EdgeCollider2D : Collider2D
    {
        private Vector2[] m_Points = { new Vector2(-0.5f, 0), new Vector2(0.5f, 0) };

        public Vector2[] points { get { return (Vector2[])m_Points.Clone(); } set { m_Points = (Vector2[])value.Clone(); } }

        internal override List<Shape> WorldShapes()
        {
            var world = m_Points.Select(World).ToArray();
            var shapes = new List<Shape>();
            for (int i = 1; i < world.Length; i++)
                shapes.Add(Shape.Polygon(world[i - 1], world[i]));
            return shapes;
        }
    }

    /// <summary>
    /// What a script's OnCollisionEnter2D/Exit2D gets: collider is the other one, gameObject and
    /// transform are the other body's (or the other collider's when it has no body).
    /// </summary>
    public partial class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public Rigidbody2D rigidbody { get; internal set; }
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
    }

    public partial struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Rigidbody2D rigidbody { get; internal set; }
        public float distance { get; internal set; }

        /// <summary>
        /// The hit body's transform, or the collider's when it has no body.
        /// </summary>
        public Transform transform { get { return rigidbody != null ? rigidbody.transform : collider.transform; } }
    }

    public static partial class Physics2D
    {
        /// <summary>
        /// Ignored layers neither collide nor trigger; pairs already touching get an Exit, and an
        /// Enter again once no longer ignored.
        /// </summary>
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            PhysicsWorld.s_IgnoredLayers[layer1, layer2] = PhysicsWorld.s_IgnoredLayers[layer2, layer1] = ignore;
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return PhysicsWorld.s_IgnoredLayers[layer1, layer2]; }

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore = true)
        {
            if (ignore)
                PhysicsWorld.s_IgnoredPairs.Add(PhysicsWorld.Key(collider1, collider2));
            else
                PhysicsWorld.s_IgnoredPairs.Remove(PhysicsWorld.Key(collider1, collider2));
        }

        public static bool GetIgnoreCollision(Collider2D collider1, Collider2D collider2)
        {
            return PhysicsWorld.s_IgnoredPairs.Contains(PhysicsWorld.Key(collider1, collider2));
        }

        /// <summary>
        /// Every active collider (triggers too) that a circle swept from origin along direction
        /// touches, nearest first.
        /// </summary>
        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance = Mathf.Infinity)
        {
            return PhysicsWorld.CircleCast(origin, radius, direction.normalized, Math.Min(distance, 1e5f));
        }
    }
}
