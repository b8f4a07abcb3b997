/*
 * Static queries and steering commands that the per-player AI states call, all reading the one
 * GamePhysicsModel stored in s_Model. SetModel must run first, because the other members that read
 * s_Model dereference it and throw while it is null. Query members answer questions about zones,
 * puck distance, threats, passing lanes and shot range. Command members build a vector with the
 * shared SteeringBehavior and give it to the player through SetMoveVector. The opposing team is
 * found by negating the team's integer value.
 */
using System.Linq;
using UnityEngine;
using System;
using HockeyModules.DataModel;
using Game.Physics;

namespace Game.Gameplay.AI
{
    public static class AIHelpers
    {
        private const float k_ThreatRange = 3;
        private const float k_ShootRange = 12;
        private const float k_ChallengeRange = 3;
        private const float k_PassToAngleTolerance = 2;
        private const float NEUTRAL_ZONE_RADIUS = 7f;

        private readonly static SteeringBehavior s_Steering = new SteeringBehavior();
        private static GamePhysicsModel s_Model;

        public static void SetModel ( GamePhysicsModel model )
        {
            s_Model = model;
        }

        /// <summary>
        /// The zone past +7 on x is the negated team value, and the zone past -7 is the team's own
        /// value. Anything in between, including exactly ±7, is Neutral because both tests are
        /// strict.
        /// </summary>
        public static EZone GetZone ( ETeam team, Vector position )
        {
            if ( position.x > NEUTRAL_ZONE_RADIUS )
            {
                return (EZone)(-1 * (int)team);
            }

            if ( position.x < -NEUTRAL_ZONE_RADIUS )
            {
                return (EZone)team;
            }

            return EZone.Neutral;
        }

        public static HockeyPlayerPhysics GetClosestToPuck ( ETeam team )
        {
            Vector puckPos = s_Model.Puck.Position;
            var teamPlayers = s_Model.HockeyPlayers[team];

            // A player who is not behind the puck has their distance doubled. Example: a player 4
            // away behind the puck scores 4 and beats a player 3 away in front of it, who scores
            // 6. First throws if the team list is empty.
            return teamPlayers.OrderBy(p => Vector.Distance(p.Position, puckPos) * (IsBehindPuck(p.Position, team) ? 1 : 2)).First();
        }

        /// <summary>
        /// Behind means greater x for Away and smaller x for Home, and every other team value takes
        /// the Home rule. Equal x never counts as behind.
        /// </summary>
        public static bool IsBehindPuck ( Vector pos, ETeam team )
        {
            Vector puckPos = s_Model.Puck.Position;
            if ( team == ETeam.Away )
            {
                return pos.x > puckPos.x;
            }
            else
            {
                return pos.x < puckPos.x;
            }
        }

        public static double DistanceFromPuck ( this HockeyPlayerPhysics player )
        {
            return (s_Model.Puck.Position - player.Position).Magnitude;
        }

        public static bool IsThreatened ( this HockeyPlayerPhysics player )
        {
            // Returns on the first matching opponent that is strictly closer than 3. Teammates are
            // never checked.
            var enemyReference = s_Model.HockeyPlayers[ ( ETeam ) ( ( int ) player.Team * -1 ) ];

            foreach ( var enemy in enemyReference )
            {
                double dist = Vector.Distance(player.Position, enemy.Position);
                // Only enemies in the Skating state count as threats, so stunned or busy enemies
                // are ignored.
                if ( dist < k_ThreatRange && enemy.State == EPlayerState.Skating )
                {
                    return true;
                }
            }

            return false;
        }

        public static float GetDefensiveSpotScore ( this HockeyPlayerPhysics player )
        {
            return GetDefensiveSpotScore(player.Position, player.Team);
        }

        public static float GetDefensiveSpotScore ( Vector position, ETeam team )
        {
            return SupportSpotCalculator.GetDefensiveSpotScore(position, team, s_Model);
        }

        public static float GetOffensiveSpotScore ( Vector position, ETeam team )
        {
            return SupportSpotCalculator.GetOffensiveSpotScore(position, team, s_Model);
        }

        public static float GetOffensiveSpotScore ( this HockeyPlayerPhysics player )
        {
            return SupportSpotCalculator.GetOffensiveSpotScore(player.Position, player.Team, s_Model);
        }

        public static Vector FindSafePassVector ( this HockeyPlayerPhysics player, HockeyPlayerPhysics passTarget )
        {
            // No lane check is done here; IsPassSafe is a separate query.
            return player.GetPassVector(passTarget, s_Model.Puck.Mass);
        }

        public static bool IsPassSafe ( Vector position, ETeam team, Vector target )
        {
            // Sweeps a circle of radius 3 from position to target through Unity's 2D physics
            // scene, not s_Model. A pass is unsafe only if a hit carries a HockeyPlayerPhysics on
            // another team, so teammates and other colliders do not block it.
            var casts = Physics2D.CircleCastAll(position.ToUnityVector(), 3, (target - position).ToUnityVector(), ( target - position ).ToUnityVector().magnitude);
            if ( casts != null )
            {
                foreach ( var cast in casts )
                {
                    HockeyPlayerPhysics p = cast.transform.GetComponent<HockeyPlayerPhysics>();
                    if ( p != null && p.Team != team )
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        public static bool CanShoot ( this HockeyPlayerPhysics player )
        {
            NetPhysics net = player.Team == ETeam.Home ? s_Model.AwayNet : s_Model.HomeNet;
            // The player must be within 12 of the opposing net and more than 2 short of the net's
            // absolute x. Example: with the net at x = 27.8, a player at x = 26 fails, because 26
            // is not below 25.8.
            return Vector.Distance(net.Position, player.Position) <= k_ShootRange && Math.Abs(player.Position.x) < Math.Abs(net.Position.x) - 2;
        }

        public static void ShootAtNet ( this HockeyPlayerPhysics player )
        {
            // Passes the offset from the player to a random point across the opposing net.
            player.ChargeShot.ReleaseShot(GetRandomizedShot(player.Team) - player.Position);
        }

        public static Vector GetRandomizedShot ( ETeam team )
        {
            NetPhysics net = team == ETeam.Home ? s_Model.AwayNet : s_Model.HomeNet;
            // The y offset is drawn uniformly across the net's width, centred on the net's
            // position.
            return net.Position + new Vector(0, UnityEngine.Random.Range(-net.Width / 2, net.Width / 2), 0);
        }

        public static Vector GetPuckChallengeVector ( this HockeyPlayerPhysics player )
        {
            // Uses Unity transforms, not model positions, and scales the unit direction to length
            // 3.
            Vector3 dir = ( s_Model.Puck.transform.position - player.transform.position ).normalized;
            return UnityExtensions.FromUnityVector(dir) * k_ChallengeRange;
        }

        public static bool IsPuckComingTowardMe ( this HockeyPlayerPhysics player )
        {
            Vector toMe = player.Position - s_Model.Puck.Position;
            // The pass counts as incoming only when the puck's velocity is within 2 of the
            // direction to the player.
            double angle = Vector.Angle(toMe, s_Model.Puck.Velocity);
            return angle < k_PassToAngleTolerance;
        }

        public static bool IsControllingPuck ( this HockeyPlayerPhysics player )
        {
            return s_Model.Puck.Owner == player;
        }

        public static HockeyPlayerPhysics GetPuckController ()
        {
            return s_Model.Puck.Owner;
        }

        public static void SetChasePuck ( this HockeyPlayerPhysics player )
        {
            PuckPhysics puck = s_Model.Puck;
            Vector newMoveVector;
            // Pursues the carrier when the puck is owned and the loose puck otherwise. An evade
            // term for each net is then added so the chase bends around both nets.
            if ( puck.Owner != null )
            {
                newMoveVector = s_Steering.Pursuit(player.Position, player.Velocity, s_Model.Puck.Owner.Position, s_Model.Puck.Owner.Velocity, player.MaxSpeed);
            }
            else
            {
                newMoveVector = s_Steering.Pursuit(player.Position, player.Velocity, s_Model.Puck.Position, s_Model.Puck.Velocity, player.MaxSpeed);
            }

            newMoveVector += s_Steering.Evade(player.Position, player.Velocity, s_Model.AwayNet.Position, Vector.Zero, 3, player.MaxSpeed);
            newMoveVector += s_Steering.Evade(player.Position, player.Velocity, s_Model.HomeNet.Position, Vector.Zero, 3, player.MaxSpeed);

            player.SetMoveVector(newMoveVector);
        }

        public static void SetArrivePoint ( this HockeyPlayerPhysics player, Vector arrivalPoint )
        {
            // Unlike SetSeek, this adds EvadeForce, so the path is also pushed away from opponents
            // and nets.
            var newMoveVector = s_Steering.Arrive(arrivalPoint, player.Position, player.Velocity, player.MaxSpeed, SteeringBehavior.Deceleration.fast)
                + player.EvadeForce();
            player.SetMoveVector(newMoveVector);
        }

        public static void SetSeek ( this HockeyPlayerPhysics player, Vector arrivalPoint )
        {
            var newMoveVector = s_Steering.Seek(arrivalPoint, player.Position, player.Velocity, player.MaxSpeed);
            player.SetMoveVector(newMoveVector);
        }

        public static Vector EvadeForce ( this HockeyPlayerPhysics player )
        {
            Vector force = default(Vector);
            var enemyReference = s_Model.HockeyPlayers[ ( ETeam ) ( ( int ) player.Team * -1 ) ];
            foreach ( var enemy in enemyReference )
            {
                // One Evade term per opponent with 5 as the argument, then one per net with 3.
                // With no opponents, only the two net terms remain.
                force += s_Steering.Evade(player.Position, player.Velocity, enemy.Position, enemy.Velocity, 5, player.MaxSpeed);
            }

            force += s_Steering.Evade(player.Position, player.Velocity, s_Model.AwayNet.Position, Vector.Zero, 3, player.MaxSpeed);
            force += s_Steering.Evade(player.Position, player.Velocity, s_Model.HomeNet.Position, Vector.Zero, 3, player.MaxSpeed);

            return force;
        }

        public static ETeam GetControllingTeam()
        {
            // ETeam.None while the puck is loose; OneTimer uses this to give up once anyone gains
            // control.
            if ( s_Model.Puck.Owner == null )
                return ETeam.None;
            else
                return s_Model.Puck.Owner.Team;
        }
    }
}
