/*
 * Times how long a skater holds a shot and turns that time into aim spread and power when the shot
 * is released. StartCharging moves the owning HockeyPlayerPhysics from Skating to Shooting.
 * Update, called from that class's Move, adds frame time up to a half-second cap. ReleaseShot or
 * CancelCharging then returns the skater to Skating and clears the charge.
 */
using System;
using HockeyModules.DataModel;
using UnityEngine;

namespace Game.Physics
{
	public class ChargeShot
	{
		public bool IsCharging { get; private set; }

		private const float k_ChargeVariance = 0.35f;
		private const float k_MinVariance = 0.1f;

        /// <summary>
        /// Spread in degrees for the random aim turn: 45 at no charge, 22.5 at half charge, and 4.5
        /// at full charge, where the 0.1 floor applies.
        /// </summary>
        public float Variance { get { return 45 * Math.Max(1.0f - CurrentCharge(), k_MinVariance); } }

		private readonly HockeyPlayerPhysics m_Physics;

        private TimeSpan m_ShotCharge = TimeSpan.Zero;
        private TimeSpan m_MaxChargeLength = TimeSpan.FromSeconds(0.5);

		public ChargeShot(HockeyPlayerPhysics physics)
		{
			m_Physics = physics;
		}

		public void StartCharging()
		{
			if (m_Physics.State != EPlayerState.Skating)
			{
				Debug.LogError("Tried to start charging in non skating state");
			}
			else
			{
				IsCharging = true;
				m_ShotCharge = TimeSpan.Zero;
				m_Physics.State = EPlayerState.Shooting;
			}
		}

		public void Update()
		{
			if (IsCharging)
			{
				m_ShotCharge += TimeSpan.FromSeconds(UnityEngine.Time.deltaTime);

				if (m_ShotCharge >= m_MaxChargeLength)
				{
					m_ShotCharge = m_MaxChargeLength;
				}
			}
		}

        public float CurrentCharge()
        {
            return (float)(m_ShotCharge.TotalMilliseconds / m_MaxChargeLength.TotalMilliseconds);
        }


        private float CurrentPower()
		{
			// Maps the charge ratio onto 0.65 to 1.0. The puck only marks a shot as WasShot at
			// 0.75 or more, which takes about 0.14 s of charging (0.1 / 0.35 of 0.5 s).
			return (float)(0.65f + (m_ShotCharge.TotalMilliseconds / m_MaxChargeLength.TotalMilliseconds) * 0.35f);
		}

		public void CancelCharging()
		{
			IsCharging = false;
			m_ShotCharge = TimeSpan.Zero;
			// A skater left charging goes back to Skating, so it can charge again.
			if (m_Physics.State == EPlayerState.Shooting)
				m_Physics.State = EPlayerState.Skating;
		}

		public void ReleaseShot(HockeyModules.DataModel.Vector dir)
		{
			IsCharging = false;
			if (m_Physics.State == EPlayerState.Shooting)
			{
				if (dir.Magnitude > 1.0)
				{
					dir = dir.Normalize();
				}

				m_Physics.Shoot(RandomizeVector(dir, Variance), Mathf.Max(k_ChargeVariance, CurrentPower()));
				m_Physics.State = EPlayerState.Skating;
                SoundEvents.Instance.AddEvent(ESoundEvent.Shot);
			}
			else
			{
				Debug.LogWarning("Tried to shoot in non shooting state");
			}
			m_ShotCharge = TimeSpan.Zero;
		}

		public void SetMaxShotStrength()
		{
			m_ShotCharge = m_MaxChargeLength;
		}

		private Vector RandomizeVector(Vector dir, float maxAngle)
		{
			// Turns the direction about the z axis by a random angle in degrees between -maxAngle
			// and maxAngle.
			return (Quaternion.Euler(0, 0, UnityEngine.Random.Range(-maxAngle, maxAngle)) * (Vector3)dir.ToUnityVector()).FromUnityVector();

		}
	}
}
