/*
 * Moves a goalie's Rigidbody2D around an anchor point on the x axis, keeping it inside a leash box
 * while it follows the puck. Awake finds the puck, and Initialize must run before Move because
 * Move reads the model's team and the stamina that Initialize creates. Each Move recharges
 * stamina, waits out any stun, and takes at most one step per 10 ms. It targets the point where a
 * loose puck's path crosses the anchor's vertical line, or otherwise the puck itself. Shot pucks
 * that hit the goalie drain stamina, and the goalie is stunned when stamina reaches zero.
 */
using Game.Physics;
using UnityEngine;
using HockeyModules.DataModel;
using System;

namespace Game.Physics
{
    public class GoaliePhysics : MonoBehaviour
    {
        [SerializeField]
        private int m_ShotStaminaLoss;

        /// <summary>
        /// Set when stamina runs out; Move keeps the goalie frozen until m_StunLength seconds have
        /// passed since this time.
        /// </summary>
        private DateTime m_StunnedStart = DateTime.MinValue;
        /// <summary>
        /// Time of the last accepted Move step, used to skip calls that arrive less than 10 ms
        /// later.
        /// </summary>
        private DateTime LastUpdate = DateTime.MinValue;
        private HockeyModules.DataModel.Goalie m_Model;
        public float Speed;
        public float k_Anchor = 25;

        [SerializeField]
        private double m_StunLength;
        [SerializeField]
        private float m_XLeashDistance;
        [SerializeField]
        private float m_YLeashDistance;
        public int Stamina { get { return m_Stamina.Value; } }
        public ETeam Team { get { return m_Model.Team; } }
        public Vector Position { get { return transform.position.FromUnityVector(); } }

        private Rigidbody2D m_Rigidbody;
        private PuckPhysics m_Puck;
        private Stamina m_Stamina;

        public EGoalieState State;

        /// <summary>
        /// The anchor lies on the x axis at k_Anchor times the team's integer value, for example
        /// (-25, 0) for a value of -1 with the default k_Anchor of 25.
        /// </summary>
        private Vector3 m_AnchorPoint
        {
            get
            {
                return new Vector3(k_Anchor*(int)m_Model.Team, 0);
            }
        }

        void Awake()
        {
            m_Rigidbody = GetComponent<Rigidbody2D>();
            m_Puck = FindObjectOfType<PuckPhysics>();
            if (m_Puck == null)
            {
                UnityEngine.Debug.LogError("Could not find Puck");
            }
        }

        public void Move()
        {
            // Recharge runs before the stun check, so stamina also recovers while the goalie is
            // stunned.
            m_Stamina.Recharge();
            if (State == EGoalieState.Stunned)
            {
                // Once the stun has expired, the goalie goes back to Tracking and continues moving
                // in this same call instead of waiting a frame.
                if (m_StunnedStart + TimeSpan.FromSeconds(m_StunLength) < DateTime.UtcNow)
                {
                    State = EGoalieState.Tracking;
                }
                else
                    return;
            }
            if(DateTime.UtcNow < LastUpdate + TimeSpan.FromSeconds(0.01))
            {
                return;
            }
            LastUpdate = DateTime.UtcNow;


            Vector3 intersection;
            Vector3 desiredVector;

            // The leash box extends from the anchor toward +x for a non-Away team and toward -x
            // for Away. It is m_XLeashDistance wide and 2*m_YLeashDistance tall, centred on the
            // anchor's y. With anchor x 25, XLeash 5 and YLeash 3, a non-Away box spans x 25..30
            // and y -3..3.
            float xOffset = m_Model.Team == ETeam.Away ? -m_XLeashDistance : 0;
            Rect rectBoundaries = new Rect(m_AnchorPoint.x + xOffset, m_AnchorPoint.y - m_YLeashDistance, m_XLeashDistance, m_YLeashDistance * 2);
            UnityEngine.Debug.DrawLine(new Vector3(rectBoundaries.xMin, rectBoundaries.yMin), new Vector3(rectBoundaries.xMax, rectBoundaries.yMax));

            // Interception is used only for a puck that has no owner, whose path meets the
            // vertical line through the anchor, and whose x velocity has the same sign as the
            // team's integer value.
            if(m_Puck.Owner == null && MathHelpers.LineLineIntersection(out intersection, m_AnchorPoint, Vector3.up, m_Puck.transform.position, m_Puck.Velocity.ToUnityVector3()) && Math.Sign((int)m_Model.Team * m_Puck.Velocity.x) == 1)
            {
                Vector2 closestIntersection = MathHelpers.ClosestIntersection(rectBoundaries, m_Puck.transform.position, intersection);
                // A zero result falls back to chasing the puck's current position.
                if(closestIntersection != Vector2.zero)
                {
                    desiredVector = new Vector3(closestIntersection.x, closestIntersection.y) - m_AnchorPoint;
                    UnityEngine.Debug.DrawLine(new Vector3(closestIntersection.x, closestIntersection.y), m_AnchorPoint);
                }
                else
                {
                    desiredVector = m_Puck.Position.ToUnityVector3() - m_AnchorPoint;
                }
            }
            else
            {
                desiredVector = m_Puck.Position.ToUnityVector3() - m_AnchorPoint;
            }
            
            // First caps the offset length at m_YLeashDistance and then caps its x part at
            // m_XLeashDistance. With offset (6, 8), YLeash 5 and XLeash 2, this gives (3, 4) and
            // then (2, 4).
            if(desiredVector.magnitude > m_YLeashDistance)
            {
                desiredVector = desiredVector.normalized * m_YLeashDistance;
            }

            if (Math.Abs(desiredVector.x) > m_XLeashDistance)
            {
                desiredVector =  new Vector3(Mathf.Sign(desiredVector.x) * m_XLeashDistance, desiredVector.y);
            }

            var position = m_AnchorPoint + desiredVector;
            // Stops the goalie from going further from x = 0 than its anchor by pinning x to the
            // anchor's x.
            if(Math.Abs(position.x) > Math.Abs(m_AnchorPoint.x))
            {
                position = new Vector3(m_AnchorPoint.x, position.y, position.z);
            }
            var move = position - transform.position;
            // Each step has the fixed length Speed and is not scaled by the remaining distance, so
            // targets closer than 0.25 are left alone.
            if (move.magnitude < 0.25f)
            {
                return;
            }

            m_Rigidbody.MovePosition(transform.position + move.normalized * Speed);

        }

        public void Initialize(HockeyModules.DataModel.Goalie gameModel)
        {
            m_Model = gameModel;
            m_Stamina = new Stamina(100, 0.2f);
        }

        private void OnCollisionEnter2D(Collision2D collision)
        {
            if (collision.gameObject.tag == "puck")
            {
                var puck = collision.gameObject.GetComponent<PuckPhysics>();
                // Only pucks flagged as shot cost stamina. A sound event is also queued when the
                // puck's speed is above 5.
                if (puck.WasShot)
                {
                    if (puck.Velocity.Magnitude > 5)
                        SoundEvents.Instance.AddEvent(ESoundEvent.Boards);
                    m_Stamina.LoseStamina(m_ShotStaminaLoss);
                    if (m_Stamina.Value <= 0)
                    {
                        m_StunnedStart = DateTime.UtcNow;
                        State = EGoalieState.Stunned;
                    }
                }
            }
        }
    }
}
