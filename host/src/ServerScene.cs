/*
 * Builds the dedicated-server scene in code. BuildRink creates a ServerGameBuilder, gives it four
 * templates made through PlayerLoop.CreatePrefab, and adds a boards object with its collider and
 * dimensions; Build then adds the Server object. Each template gets a Rigidbody2D from Body,
 * colliders set to sizes in rink units, and private script fields filled by reflection through
 * SceneObjects.Set. The private Child overload here, which takes a GameObject, a layer and a local
 * position, is separate from SceneObjects.Child; the compiler picks between them by the argument
 * types.
 */
using Game;
using Game.Physics;
using UnityEngine;
using static Host.SceneObjects;

namespace Host
{
    /// <summary>
    /// The "Server" scene: 001's Server (it starts the GameServer and ticks it at the physics rate) on
    /// the rink: ServerGameBuilder with its templates (skater, puck, net, goalie) and the boards.
    /// Layers: 8 player, 10 net (goalies too), 11 puck.
    /// </summary>
    public static class ServerScene
    {
        public static void Build()
        {
            BuildRink();
            // BuildRink runs first, so the builder and rink already exist when Server is added.
            new GameObject("Server").AddComponent<Server>();
        }

        /// <summary>
        /// The rink alone, for a match that a test ticks.
        /// </summary>
        public static void BuildRink()
        {
            var builder = new GameObject("ServerGameBuilder").AddComponent<ServerGameBuilder>();
            builder.HockeyPlayerPrefab = Skater();
            builder.PuckPrefab = Puck();
            builder.NetPrefab = Net();
            builder.GoaliePrefab = Goalie();
            builder.NetPos = 27.8f;

            var rink = new GameObject("Rink") { tag = "boards" };
            // The boards bounce with the same 0.5 bounciness that the puck's collider uses.
            rink.AddComponent<EdgeCollider2D>().sharedMaterial = new PhysicsMaterial2D { bounciness = 0.5f };
            var boards = rink.AddComponent<RinkEdgeCollider>();
            boards.Length = 60;
            boards.Width = 26;
            boards.CurveSegments = 10;
        }

        private static HockeyPlayerPhysics Skater()
        {
            var root = PlayerLoop.CreatePrefab("HockeyPlayer");
            root.layer = 8;
            // Mass 1 with drag 2; the puck has drag 0.6, so a skater slows faster than a loose
            // puck.
            var body = Body(root, 1, 2);
            var collider = root.AddComponent<CircleCollider2D>();
            collider.radius = 0.5f;
            // Larger than the body, so a loose puck is picked up before it bounces off.
            var trigger = Child(root, "PuckTrigger", 8, Vector3.zero).AddComponent<CircleCollider2D>();
            // The trigger's radius is 0.9 against the body's 0.5, so it reaches 0.4 units past the
            // body's edge.
            trigger.radius = 0.9f;
            trigger.isTrigger = true;
            var skater = root.AddComponent<HockeyPlayerPhysics>();
            // Set looks up each name as a private instance field. A name that doesn't match gives
            // a null FieldInfo, and the SetValue call then throws while the scene is being built.
            Set(skater, "m_Rigidbody", body);
            Set(skater, "m_Collider", collider);
            Set(skater, "m_PuckTrigger", trigger);
            Set(skater, "m_BoostForce", 1.1f);
            Set(skater, "m_BoostDrainRate", 0.5f);
            Set(skater, "m_CheckCost", 10f);
            // Here 30 and 50 are int literals while m_CheckCost is given 10f. SetValue does not
            // convert between number types, so each literal's type must match the field's declared
            // type or the call throws.
            Set(skater, "m_CheckStaminaDrain", 30);
            Set(skater, "m_CheckStaminaDrainWithPuck", 50);
            Set(skater, "m_NoPuckForceMultiplier", 0.5f);
            Set(skater, "m_StaminaRechargeRate", 0.1f);
            return skater;
        }

        private static PuckPhysics Puck()
        {
            var root = PlayerLoop.CreatePrefab("Puck");
            root.tag = "puck";
            root.layer = 11;
            var body = Body(root, 1, 0.6f);
            var collider = root.AddComponent<CircleCollider2D>();
            // The puck is 0.2 in radius against the skater's 0.5, and it has a bounce material of
            // its own.
            collider.radius = 0.2f;
            collider.sharedMaterial = new PhysicsMaterial2D { bounciness = 0.5f };
            var puck = root.AddComponent<PuckPhysics>();
            Set(puck, "m_Rigidbody", body);
            Set(puck, "m_Collider", collider);
            return puck;
        }

        /// <summary>
        /// A unit frame that Initialize scales to (Depth, Height): open towards local -x, a goal
        /// trigger inside (the root collider), solid back and sides, and posts at the mouth.
        /// </summary>
        private static NetPhysics Net()
        {
            var root = PlayerLoop.CreatePrefab("Net");
            root.layer = 10;
            var goal = root.AddComponent<BoxCollider2D>();
            goal.isTrigger = true;
            // Reached only by a puck wholly past the goal line.
            goal.offset = new Vector2(0.175f, 0);
            // With offset 0.175 and size 0.55 by 0.8, the trigger spans x from -0.1 to 0.45 and y
            // from -0.4 to 0.4. That keeps it behind the posts at x = -0.5 and inside the sides at
            // y = ±0.5 and the back at x = 0.5.
            goal.size = new Vector2(0.55f, 0.8f);
            var net = root.AddComponent<NetPhysics>();
            net.TopPost = Post(root, "TopPost", 0.5f);
            net.BottomPost = Post(root, "BottomPost", -0.5f);
            // The back is 1.1 tall, so it reaches y = ±0.55 and covers the corners where the
            // 0.06-thick sides end at ±0.53.
            Child(root, "Back", 10, new Vector3(0.5f, 0)).AddComponent<BoxCollider2D>().size = new Vector2(0.1f, 1.1f);
            // Each side runs from x = -0.5 to 0.5, from the mouth to the back.
            Child(root, "TopSide", 10, new Vector3(0, 0.5f)).AddComponent<BoxCollider2D>().size = new Vector2(1, 0.06f);
            Child(root, "BottomSide", 10, new Vector3(0, -0.5f)).AddComponent<BoxCollider2D>().size = new Vector2(1, 0.06f);
            return net;
        }

        private static Transform Post(GameObject net, string name, float y)
        {
            // The posts sit at x = -0.5, the open end, at y = ±0.5, the mouth ends of the two
            // sides.
            var post = Child(net, name, 10, new Vector3(-0.5f, y));
            post.AddComponent<CircleCollider2D>().radius = 0.06f;
            post.AddComponent<NetPostSoundTrigger>();
            return post.transform;
        }

        private static GoaliePhysics Goalie()
        {
            var root = PlayerLoop.CreatePrefab("Goalie");
            root.tag = "goalie";
            root.layer = 10;
            // A kinematic body is not moved by forces or collisions, so the goalie moves only
            // where its own scripts place it.
            Body(root, 1, 0).isKinematic = true;
            root.AddComponent<CircleCollider2D>().radius = 0.6f;
            var goalie = root.AddComponent<GoaliePhysics>();
            goalie.Speed = 0.15f;
            // Speed and k_Anchor are public fields set directly; the rest go through Set because
            // they are private.
            goalie.k_Anchor = 25;
            Set(goalie, "m_ShotStaminaLoss", 25);
            // 1.5 is a double literal and 25 an int, so these fields must be declared with those
            // exact types for SetValue to accept them.
            Set(goalie, "m_StunLength", 1.5);
            Set(goalie, "m_XLeashDistance", 2f);
            Set(goalie, "m_YLeashDistance", 1f);
            root.AddComponent<GoalieAI>();
            return goalie;
        }

        private static Rigidbody2D Body(GameObject go, float mass, float drag)
        {
            var body = go.AddComponent<Rigidbody2D>();
            body.mass = mass;
            body.drag = drag;
            return body;
        }

        private static GameObject Child(GameObject parent, string name, int layer, Vector3 localPosition)
        {
            // Every part made through this helper gets its layer here: 10 for net parts and 8 for
            // the skater's PuckTrigger.
            var child = new GameObject(name) { layer = layer };
            child.transform.SetParent(parent.transform, false);
            // SetParent with false keeps the local values, so this position is relative to the
            // template's root.
            child.transform.localPosition = localPosition;
            return child;
        }
    }
}
