/*
 * Drives one skater's rigidbody: movement toward a capped target velocity, boosting, body checks,
 * falling and getting up, and carrying, passing and shooting the puck. Initialize must run first,
 * because it supplies the player model, the Stamina pool and the ChargeShot that Move, Check and
 * Boost use. Move is the per-step entry: it recharges stamina, advances the charge and then acts
 * on State (Skating, Falling or Shooting). Possession is kept in step with PuckPhysics. While
 * carrying, the puck trigger is off and body-to-puck collision is ignored; both come back after a
 * fall, or half a second after the puck is lost.
 */
using System;
using HockeyModules.DataModel;
using UnityEngine;

namespace Game.Physics
{
    [RequireComponent(typeof(Rigidbody2D))]
    public class HockeyPlayerPhysics : MonoBehaviour
    {
        public event OnPuckReceivedHandler OnPuckReceived;
       

        [SerializeField] private float m_BoostForce = 1.1f;
        [SerializeField] private float m_BoostDrainRate = 0; 
        [SerializeField] private float m_CheckCost = 0; 
        [SerializeField] private int m_CheckStaminaDrain;
        [SerializeField] private int m_CheckStaminaDrainWithPuck;
        [SerializeField] private float m_NoPuckForceMultiplier;
        [SerializeField] private float m_StaminaRechargeRate;
        /// <summary>
        /// Time of the last check taken; TryToGetUp stands the skater up one second after it, and
        /// GetUp sets it back to MaxValue.
        /// </summary>
        private DateTime m_CheckedTime = DateTime.MaxValue;


        private bool m_Boosting;
        /// <summary>
        /// Only a landed check sets this, so missed checks don't start the cooldown.
        /// </summary>
        private DateTime m_LastCheckAttempt = DateTime.MinValue;
        /// <summary>
        /// Starts at MaxValue, so the half-second wait in EnablePuckTrigger can't pass until
        /// LosePossession records a real time.
        /// </summary>
        private DateTime m_LastPossessionLoss = DateTime.MaxValue;


        public HockeyModules.DataModel.ETeam Team
        {
            get { return m_Model.Team; }
        }

        public HockeyModules.DataModel.ERole Role
        {
            get { return m_Model.Role; }
        }

        public float MaxSpeed
        {
            get { return m_Model.PlayerStats.GetMaxSpeed(); }
        }

        public float CheckRadius
        {
            // Fixed reach of a check, compared with the distance between the two skaters'
            // positions.
            get { return 2.5f; }
        }

        public float PassPower
        {
            get { return m_Model.PlayerStats.GetPassPower(); }
        }

        [SerializeField] private Rigidbody2D m_Rigidbody;
        [SerializeField] private Collider2D m_Collider;

        [SerializeField] private Collider2D m_PuckTrigger;
        private HockeyPlayer m_Model;

        private PuckPhysics m_ControlledPuck;
        private Vector2 m_MoveDirection;
        private Stamina m_Stamina;

        public ChargeShot ChargeShot;
        private Vector2 m_MoveVector;
        
        /// <summary>
        /// Last nonzero move direction or push direction; used as the fallback shot direction and
        /// to weigh incoming hits.
        /// </summary>
        public HockeyModules.DataModel.Vector Facing { get; private set; }
        public HockeyModules.DataModel.Vector Velocity
        {
            get { return m_Rigidbody.velocity.FromUnityVector(); }
            set { m_Rigidbody.velocity = value.ToUnityVector(); }
        }

        public HockeyModules.DataModel.Vector Position
        {
            get { return transform.position.FromUnityVector(); }
        }

        public bool HasPuck
        {
            get { return m_ControlledPuck != null; }
        }

        public EPlayerState State { get; set; }
        public int Number
        {
            get { return m_Model.Number; }
        }

        public int CurrentStamina
        {
            get { return m_Stamina.Value; }
        }

        public float Charge
        {
            get { return ChargeShot.CurrentCharge(); }
        }

        public void Initialize(HockeyPlayer gameModel)
        {
            m_Model = gameModel;

            m_Stamina = new Stamina(gameModel.PlayerStats.GetMaxStamina(), m_StaminaRechargeRate);
            m_Stamina.Reset();

            ChargeShot = new ChargeShot(this);
        }

        public void Push(HockeyModules.DataModel.Vector force)
        {
            var unityForce = force.ToUnityVector();
            Facing = unityForce.normalized.FromUnityVector();
            m_Rigidbody.AddForce( unityForce);
        }

        public void Pass(HockeyModules.DataModel.Vector dir)
        {
            // Caps the direction at length 1, so shorter input gives a proportionally weaker pass.
            if (dir.Magnitude > 1.0)
            {
                dir = dir.Normalize();
            }

            if (m_ControlledPuck == null)
            {
                Debug.LogWarning("tried to pass without controlling a puck");
                return;
            }

            m_ControlledPuck.Pass(dir, PassPower);
        }

        public void Check(HockeyPlayerPhysics targetPlayer)
        {
			// A check needs the cooldown to have run out since the last landed check, and this
			// skater must be Skating.
			if (m_LastCheckAttempt + HockeyPlayer.Stats.GetCheckCooldown() < DateTime.UtcNow && this.State == EPlayerState.Skating)
			{
				var hit = EHitResult.Hit;

			    // A check lands only on an upright opponent within CheckRadius. Anything else,
			    // including a null target, is recorded as a miss with target number -1.
			    bool checkInsideRange = targetPlayer != null && Vector.Distance(targetPlayer.Position, this.Position) <= this.CheckRadius;

			    bool checkCondition = targetPlayer != null
				                      && targetPlayer.State != EPlayerState.Falling
			                          && targetPlayer.Team != Team
			                          && checkInsideRange;

				if (!checkCondition)
				{
					hit = EHitResult.Missed;
				}

				GameEvents.Instance.AddEvent(new Hit(this.Team, -1, TimeSpan.Zero, this.Number, checkCondition ? targetPlayer.Number : -1, hit));

				if (hit == EHitResult.Hit)
				{
					var direction = targetPlayer.transform.position - transform.position;
					m_LastCheckAttempt = DateTime.UtcNow;
                    // The target loses more or less stamina depending on whether it carries the
                    // puck, and the checker pays m_CheckCost.
                    targetPlayer.m_Stamina.LoseStamina(targetPlayer.HasPuck ? m_CheckStaminaDrainWithPuck : m_CheckStaminaDrain);
                    m_Stamina.LoseStamina(m_CheckCost);

                    // Full check power against a puck carrier; against a skater without the puck
                    // it is scaled by m_NoPuckForceMultiplier.
                    var power = targetPlayer.HasPuck
                        ? m_Model.PlayerStats.GetCheckPower()
                        : m_Model.PlayerStats.GetCheckPower() * m_NoPuckForceMultiplier;
					targetPlayer.GetChecked(direction.FromUnityVector(), power);
					// The checker recoils the opposite way with half the check power. If paying
					// m_CheckCost emptied the checker's stamina, this recoil knocks the checker
					// down too.
					GetChecked(-direction.FromUnityVector(), m_Model.PlayerStats.GetCheckPower() / 2.0f,false);
				}
			}
        }

        private void GetChecked(Vector dir, float power, bool forceFall = false)
        {
            m_CheckedTime = DateTime.UtcNow;
			// The impulse is halved when Vector.Angle puts the hit direction within 0.75 of
			// Facing; otherwise it is full.
			var forceMultiplier = Vector.Angle(dir, this.Facing) < 0.75 ? 0.5f : 1.0f;
			m_Rigidbody.AddForce(dir.ToUnityVector() * power * forceMultiplier, ForceMode2D.Impulse);

            SoundEvents.Instance.AddEvent( ESoundEvent.CheckImpact);

            // The trigger is turned off so a falling skater cannot pick up the puck. GetUp turns
            // it back on, with the body's collision with the puck. Stamina refills at once, so the
            // skater gets up fresh.
            if (m_Stamina.Value <= 0 || forceFall)
            {
                State = EPlayerState.Falling;
                m_PuckTrigger.enabled = false;
                if (HasPuck)
                {
                    m_ControlledPuck.CancelPossession();
                }
                m_Stamina.Reset();

                SoundEvents.Instance.AddEvent(ESoundEvent.Fall);
            }
            else if (HasPuck && Vector.Angle(dir, Facing) > 1.75)
            {
                // A carrier who stays up but is hit more than 1.75 from Facing loses the puck and
                // keeps a third of their velocity on it. Any charge is also cancelled.
                m_ControlledPuck.CancelPossession();
                ChargeShot.CancelCharging();
                State = EPlayerState.Skating;
            }
        }

        public void GetUp()
        {
            State = EPlayerState.Skating;
            m_CheckedTime = DateTime.MaxValue;
            Physics2D.IgnoreCollision(m_Collider, GameObject.FindObjectOfType<PuckPhysics>().GetComponent<Collider2D>(), false);
            m_PuckTrigger.enabled= true;
        }
    
        public void GainPossession(PuckPhysics puck)
        {
            // Drops any puck already held before taking the new one.
            if (m_ControlledPuck != null)
            {
                m_ControlledPuck.CancelPossession();
            }
            m_ControlledPuck = puck;

            var puckCollider = m_ControlledPuck.GetComponent<Collider2D>();
            // The carried puck must not collide with its carrier, and the trigger is off so it
            // can't be grabbed again.
            Physics2D.IgnoreCollision(m_Collider, puckCollider, true);
            m_PuckTrigger.enabled = false;
            if (OnPuckReceived != null) OnPuckReceived.Invoke(this);
        }

        public void LosePossession()
        {
            // Called from PuckPhysics.CancelPossession; the timestamp starts the half-second delay
            // before EnablePuckTrigger allows pickup again.
            m_LastPossessionLoss = DateTime.UtcNow;
            m_ControlledPuck = null;
        }

        public void Shoot(Vector dir, float power)
        {
            // A zero direction falls back to Facing, and the direction is then made unit length.
            // Power is passed on as a fraction of the player's shot power, and PuckPhysics.Shoot
            // throws unless it lies between 0 and 1.
            if (dir == Vector.Zero) dir = this.Facing;
            if (dir.Magnitude != 0)
                dir = dir.Normalize();
            if (m_ControlledPuck != null)
            {
                m_ControlledPuck.Shoot(dir, m_Model.PlayerStats.GetShotPower(), power);
            }
        }

        public void SetMoveVector(Vector v)
        {
            m_MoveVector = v.ToUnityVector();
        }

        public void Move()
        {
            // Caps the target velocity at MaxSpeed: with MaxSpeed 5, an input of (6, 8), length
            // 10, becomes (3, 4).
            var moveVector = m_MoveVector.magnitude > MaxSpeed ? m_MoveVector.normalized * MaxSpeed : m_MoveVector;
            m_MoveDirection = moveVector;
            if( m_MoveDirection != Vector2.zero)
                Facing = m_MoveDirection.FromUnityVector();
            // Stamina refills and the charge advances on every call, whatever the state.
            m_Stamina.Recharge();
            ChargeShot.Update();

            // A charge that outlived the Shooting state, for example after being knocked down, is
            // dropped.
            if( ChargeShot.IsCharging && State != EPlayerState.Shooting)
                ChargeShot.CancelCharging();

            switch (State)
            {
                case EPlayerState.Skating:
                    EnablePuckTrigger();
                    AddMoveForce();
                    break;
                case EPlayerState.Falling:
                    TryToGetUp();
                    break;
                // No force is added while winding up a shot, so only existing velocity moves the
                // skater.
                case EPlayerState.Shooting:
                    break;
            }
        }

        public void Boost(bool boost)
        {
            // Starting a boost needs at least a tenth of max stamina (10 of 100). Keeping one
            // going needs only stamina above 0, and only while Skating. m_Boosting changes only
            // when Boost is called.
            if (!m_Boosting && boost)
            {
                if (m_Stamina.Value < m_Model.PlayerStats.GetMaxStamina() / 10.0f)
                {
                    m_Boosting = false;
                    return;
                }
            }

            if (m_Stamina.Value <= 0)
            {
                m_Boosting = false;
                return;
            }

            if (State != EPlayerState.Skating)
            {
                m_Boosting = false;
                return;
            }

            m_Boosting = boost;
        }
        public void SetMaxStamina()
        {
            m_Stamina.Reset();
        }

        public void CancelShot()
        {
            ChargeShot.CancelCharging();
            if (State == EPlayerState.Shooting)
                State = EPlayerState.Skating;
        }

        void OnCollisionEnter2D(Collision2D collision)
        {
            // An opposing goalie knocks the skater away from it with power 25; the skater falls
            // only if stamina is already 0.
            if (collision.gameObject.tag == "goalie")
            {
                var g = collision.gameObject.GetComponent<GoaliePhysics>();
                if( g.Team != this.Team)
                    GetChecked((transform.position - collision.transform.position).normalized.FromUnityVector(), 25);
            }
            if (collision.gameObject.tag == "puck")
            {
                var p = collision.gameObject.GetComponent<PuckPhysics>();
                if (p.WasShot)
                {
                    // A shot puck knocks the skater down every time, with power 10.
                    GetChecked((transform.position - collision.transform.position).normalized.FromUnityVector(), 10,true);
                }
            }
        }

        void OnTriggerEnter2D(Collider2D collider)
        {
            switch (collider.gameObject.tag)
            {
                case "puck":
                {
                    var p = collider.gameObject.GetComponent<PuckPhysics>();
                    // Only a loose puck that wasn't shot can be picked up. The puck side is
                    // updated first, then the skater's.
                    if (!p.WasShot && p.Owner == null && p.Owner != this)
                    {
                        p.GainPossession(this);
                        this.GainPossession(p);
                    }
                    break;
                }
            }

        }

        private void EnablePuckTrigger()
        {
            // Pickup comes back only when the trigger is off, no puck is held and at least half a
            // second has passed since the last loss.
            if (!m_PuckTrigger.isActiveAndEnabled && !HasPuck)
            {
                if ((DateTime.UtcNow - m_LastPossessionLoss).TotalSeconds >= 0.5)
                {
                    // Undoes the collision ignore that GainPossession set; the puck is found by a
                    // scene-wide search.
                    Physics2D.IgnoreCollision(m_Collider, GameObject.FindObjectOfType<PuckPhysics>().GetComponent<Collider2D>(), false);
                    m_PuckTrigger.enabled = true;
                }
            }
        }


        private void AddMoveForce()
        {
            // Steers toward the target velocity with force = target minus current velocity. For
            // example, target (3, 0) and velocity (1, 0) give (2, 0), or (2.2, 0) with the default
            // 1.1 boost. Boosting also drains m_BoostDrainRate stamina per call.
            var moveForce = m_MoveDirection;
            if (HasPuck)
                moveForce *= m_Model.PlayerStats.GetPuckMoveSpeedMultiplier();

            var forceToAdd = moveForce - m_Rigidbody.velocity; 

            if (m_Boosting)
            {
                forceToAdd *= m_BoostForce;
                m_Stamina.LoseStamina(m_BoostDrainRate);
            }

            m_Rigidbody.AddForce(forceToAdd);
        }

        private void TryToGetUp()
        {
            // Stays down for one second from the last time GetChecked ran.
            var timeToGetUp = m_CheckedTime + TimeSpan.FromSeconds(1);

            if (timeToGetUp < DateTime.UtcNow)
            {
                GetUp();
            }
        }

    }
}
