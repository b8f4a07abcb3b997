/*
 * Computes steering forces from an agent's position, velocity and a target, keeping no state
 * between calls. Each method returns a desired velocity minus the current velocity. Evade and
 * Pursuit first predict where the other agent will be, then hand that point to Flee or Seek.
 */
using System;
using System.Linq;

namespace HockeyModules.DataModel
{
    public class SteeringBehavior
    {
        public enum Deceleration
        {
            /// <summary>
            /// Arrive multiplies decelerationTweaker by this value, so slow gives the largest
            /// divisor and the gentlest approach.
            /// </summary>
            slow = 3,
            normal = 2,
            fast = 1
        }

        private const float decelerationTweaker = 0.02f;

        public Vector Seek(Vector target, Vector pos, Vector velocity, float maxSpeed)
        {
            // Returning early keeps Normalize from being called on a zero vector.
            if (target - pos == Vector.Zero)
            {
                return Vector.Zero;
            }

            Vector targetDirection = Vector.Normalize(target - pos) * maxSpeed;

            Vector seekingForce = targetDirection - velocity;

            return seekingForce;
        }

        public Vector Flee(Vector target, Vector pos, Vector velocity, float distance, float maxSpeed)
        {
            // Outside the given radius there is no force. Exactly at the radius, the agent still
            // flees.
            if (Vector.Distance(target, pos) > distance)
                return Vector.Zero;

            // desired velocity away from target point
            var desiredVelocity = Vector.NormalizeOrDefault(pos - target) * maxSpeed;
            return desiredVelocity - velocity;
        }

        public Vector Arrive(Vector targetPos, Vector pos, Vector velocity, float maxSpeed, Deceleration deceleration)
        {
            var toTarget = targetPos - pos;
            var distance = (float)toTarget.Magnitude;
            if (distance > 0)
            {
                // With normal deceleration and 1 unit to go, speed is 1 / (0.02 × 2) = 25 before
                // the cap at maxSpeed.
                var speed = distance / (decelerationTweaker * (int)deceleration);
                speed = Math.Min(maxSpeed, speed);
                var desiredVelocity = toTarget * speed / distance;
                return desiredVelocity - velocity;
            }
            return Vector.Zero;
        }

        public Vector Evade(Vector pos, Vector velocity, Vector pursuerPos, Vector pursuerVelocity, float distance, float maxSpeed)
        {
            var toPursuer = pursuerPos - pos;
            // The lookahead grows with distance and shrinks as the two speeds together rise.
            var lookaheadTime = (float)toPursuer.Magnitude / (maxSpeed + (float)pursuerVelocity.Magnitude);
            return Flee(pursuerPos + pursuerVelocity * lookaheadTime, pos, velocity, distance, maxSpeed);
        }

        public Vector Pursuit(Vector pos, Vector velocity, Vector evaderPos, Vector evaderVelocity, float maxSpeed)
        {
            var toEvader = evaderPos - pos;
            var relativeHeading = (float)Vector.DotProduct(Vector.NormalizeOrDefault(velocity), Vector.NormalizeOrDefault(evaderVelocity));

            // If the evader lies ahead and heads almost straight at the agent, the agent seeks the
            // evader's current position instead of a predicted one.
            if ((Vector.DotProduct(toEvader, velocity) > 0)
              && (relativeHeading < -0.95))  //acos(0.95)=18 degs
            {
                return Seek(evaderPos, pos, velocity, maxSpeed);
            }
            var lookAheadTime = (float)toEvader.Magnitude / (maxSpeed + (float)evaderVelocity.Magnitude);
            return Seek(evaderPos + evaderVelocity * lookAheadTime, pos, velocity, maxSpeed);
        }




    }
}
