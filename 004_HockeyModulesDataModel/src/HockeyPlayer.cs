/*
 * Describes a skater by team, role, jersey number and name, plus a Stats object whose getters turn
 * raw ratings into the values used in play. Each rating maps linearly as base plus variance times
 * the raw value. Fixed cooldown, radius and recovery constants sit alongside the ratings.
 */
using System;
using System.Linq;

namespace HockeyModules.DataModel
{
    public class HockeyPlayer
    {
        public HockeyPlayer(string name, ETeam team, ERole role, short number)
        {
            PlayerStats = new Stats();
            this.Team = team;
            Role = role;
            Number = number;
            Name = name;
        }

        /// <summary>
        /// All stats from 0-100
        /// </summary>
        public class Stats
        {

            /// <summary>
            /// Raw ratings default to 100, and nothing here clamps them to the 0-100 range.
            /// </summary>
            public float MaxSpeed = 100.0f;
            public float CheckPower = 100.0f;
            public float ShotPower = 100.0f;
            public float PassPower = 100.0f;
            public int MaxStamina = 100;
            public float ShotAccuracy = 100.0f;
            public float PassAccuracy = 100.0f;
            private float m_PuckMoveSpeedMultiplier = 0.925f;

            public const float CheckRadius = 2.5f;
            public const float FallenRecoveryTime = 1.0f;
            public const float CheckCooldown = 0.75f;
            const float k_SpeedBase = 0.0f; 
            const float k_SpeedVariance = 1.0f;
            const float k_CheckPowerBase = 0.0f;
            const float k_CheckPowerVariance = 0.25f;
            /// <summary>
            /// At the default rating of 100, shot power is 35 + 0.1 × 100 = 45, pass power is 15 +
            /// 0.15 × 100 = 30 and check power is 0.25 × 100 = 25. Speed and both accuracies use
            /// base 0 and factor 1, so they equal the raw value.
            /// </summary>
            const float k_ShotPowerBase = 35.0f;
            const float k_ShotPowerVariance = 0.1f;
            const float k_PassPowerBase = 15.0f;
            const float k_PassPowerVariance = 0.15f;
            const float k_ShotAccuracyBase = 0f;
            const float k_ShotAccuracyVariance = 1.0f;
            const float k_PassAccuracyBase = 0.0f;
            const float k_PassAccuracyVariance = 1.0f;

            public static TimeSpan GetCheckCooldown()
            {
                return TimeSpan.FromSeconds(CheckCooldown);
            }

            public float GetMaxSpeed()
            {
                return k_SpeedBase + k_SpeedVariance * MaxSpeed;
            }

            public float GetCheckPower()
            {
                return k_CheckPowerBase + k_CheckPowerVariance * CheckPower;
            }

            public float GetPassPower()
            {
                return k_PassPowerBase + k_PassPowerVariance * PassPower;
            }

            public float GetShotPower()
            {
                return k_ShotPowerBase + k_ShotPowerVariance * ShotPower;
            }

            /// <summary>
            /// Stamina has no base or factor and is returned unchanged.
            /// </summary>
            public int GetMaxStamina()
            {
                return MaxStamina; 
            }

            public float GetShotAccuracy()
            {
                return k_ShotAccuracyBase + k_ShotAccuracyVariance * ShotAccuracy;
            }

            public float GetPassAccuracy()
            {
                return k_PassAccuracyBase + k_PassAccuracyVariance * PassAccuracy;
            }

            /// <summary>
            /// The value is fixed at 0.925, since no member sets it.
            /// </summary>
            public float GetPuckMoveSpeedMultiplier()
            {
                return m_PuckMoveSpeedMultiplier;
            }
        }

        public Stats PlayerStats;
        public ERole Role;
        public ETeam Team;
        /// <summary>
        /// Number cannot change after construction, while team, role and name stay assignable.
        /// </summary>
        public readonly short Number;
        public string Name;
    }
}
