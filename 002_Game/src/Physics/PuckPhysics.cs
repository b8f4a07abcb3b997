/*
 * Moves the puck either freely under its rigidbody or pinned just below the skater who owns it.
 * GainPossession and CancelPossession pair with the same-named HockeyPlayerPhysics methods. Taking
 * the puck stops it and disables its collider; releasing it re-enables the collider and tells the
 * owner. Shots and passes are impulses applied after release. A hard shot sets WasShot, which
 * knocks down players it hits and blocks pickup until the puck leaves a collision. A stack records
 * consecutive same-team possessors.
 */
using System;
using System.Collections.Generic;
using HockeyModules.DataModel;
using UnityEngine;
using Vector = HockeyModules.DataModel.Vector;

namespace Game.Physics
{
    public class PuckPhysics : MonoBehaviour
    {
        [SerializeField] private Rigidbody2D m_Rigidbody;
        [SerializeField] private Vector3 m_PossesionOffset;
        [SerializeField] private Collider2D m_Collider;

        public HockeyModules.DataModel.Vector Velocity
        {
            get { return m_Rigidbody.velocity.FromUnityVector(); }
            set { m_Rigidbody.velocity = value.ToUnityVector(); }
        }

        public HockeyModules.DataModel.Vector Position
        {
            get { return transform.position.FromUnityVector(); }
        }

        public HockeyPlayerPhysics Owner
        {
            get { return m_Owner; }
        }

        public float Mass
        {
            get { return m_Rigidbody.mass; }
        }

        private Stack<HockeyPlayerPhysics> m_PossessionHistory = new Stack<HockeyPlayerPhysics>();

        /// <summary>
        /// Returns the current stack. AddToPossessionHistory and ResetPossessionHistory replace it
        /// with a new one, so a reference a caller keeps stops seeing later changes.
        /// </summary>
        public Stack<HockeyPlayerPhysics> PossessionHistory
        {
            get { return m_PossessionHistory; }
        }

        private HockeyPlayerPhysics m_Owner;

        public bool WasShot { get; private set; }

        public void Initialize(HockeyModules.DataModel.Puck gameModel)
        {

        }

        public void Shoot( Vector dir, float maxPower, float power = 1)
        {
            // power is the fraction of maxPower and must lie between 0 and 1; from 0.75 up the
            // puck counts as shot.
            if( power > 1.0f || power < 0)
                throw new ArgumentException("Invalid value for power: " + power);
            if (power >= 0.75f)
                WasShot = true;
            var powerVector = (dir * power * maxPower).ToUnityVector();
            Shoot(powerVector);
        }

        public void Pass(Vector dir, float power)
        {
            SoundEvents.Instance.AddEvent( ESoundEvent.Pass);
            var powerVector = (dir * power).ToUnityVector();
            Shoot(powerVector);
        }

        private void Shoot(UnityEngine.Vector2 velocity)
        {
            // The puck is released without inheriting the carrier's velocity, so only the impulse
            // moves it.
            CancelPossession(false);
            m_Rigidbody.AddForce(velocity, ForceMode2D.Impulse);
        }

        public void SetPosition(Vector pos)
        {
            transform.position = pos.ToUnityVector();
        }

        public void CancelPossession(bool inheritVelocity = true)
        {
            if (m_Owner != null)
            {
                // Drops the puck 0.3 units below the owner. By default it keeps a third of the
                // owner's velocity, so (6, 0) becomes (2, 0).
                transform.position = m_Owner.transform.position - new Vector3(0,0.3f,0);
                m_Owner.LosePossession();
                m_Collider.enabled = true;
                if ( inheritVelocity)
                    m_Rigidbody.velocity = (m_Owner.Velocity.ToUnityVector() / 3.0f);
                m_Owner = null;
            }
        }

        public void Update()
        {
            if (m_Owner != null)
            {
                // Re-pins the carried puck under its owner each frame.
                transform.position = m_Owner.transform.position - new Vector3(0,0.3f,0);
            }
        }

        public void GainPossession(HockeyPlayerPhysics player)
        {
            m_Owner = player;
            m_Rigidbody.velocity = Vector2.zero;
            m_Rigidbody.angularVelocity = 0;
            m_Collider.enabled = false;
            AddToPossessionHistory(player);
            SoundEvents.Instance.AddEvent( ESoundEvent.ReceivePuck);
        }

        private void AddToPossessionHistory(HockeyPlayerPhysics player)
        {
            // if a player on a different team then the team who last had the puck gets it, reset history
            if (m_PossessionHistory.Count > 0)
            {
                // Possession by the other team starts a new history. The stack therefore holds
                // only the latest run of one team's possessors, most recent on top, and a player
                // is pushed again each time they regain the puck.
                if (m_PossessionHistory.Peek().Team != player.Team)
                {
                    m_PossessionHistory = new Stack<HockeyPlayerPhysics>();
                }
            }

            m_PossessionHistory.Push(player);
        }

        public void ResetPossessionHistory()
        {
            m_PossessionHistory = new Stack<HockeyPlayerPhysics>();
        }

        void OnCollisionExit2D(Collision2D collision)
        {
            //stop saying a puck is shot if we're no longer in collision with the player
            WasShot = false;
            
        }

        void OnCollisionEnter2D(Collision2D collision)
        {
            // The board sound plays only for speeds above 5.
            if (collision.collider.CompareTag("boards") && m_Rigidbody.velocity.magnitude > 5.0f)
            {
                SoundEvents.Instance.AddEvent( ESoundEvent.PuckBounceHeadboard);
            }
        }
    }
}
