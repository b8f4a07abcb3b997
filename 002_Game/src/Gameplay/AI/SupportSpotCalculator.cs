namespace Game.Gameplay.AI
{
    using System;
    using System.Linq;
    using Game.Physics;
    using HockeyModules.DataModel;

    /// <summary>
    ///     Returns spot quality scores for identifying "good" location to support an offense or defense.
    /// </summary>
    internal class SupportSpotCalculator
    {
        /// <summary>
        /// Weights: the open, pass and shot terms top out at 3, 3 and 2, and the up-ice bonus adds
        /// 1.
        /// </summary>
        private const float k_UpIce = 1f;
        private const float k_IsOpen = 3f;
        private const float k_CanPass = 3f;
        private const float k_ShotQuality = 2f;
        /// <summary>
        /// The intercept term is 5 on the puck-to-net line and falls to 0 at k_InterceptDistance
        /// (3) away; farther points score negative, e.g. 4.5 units away gives (1 - 1.5) * 5 = -2.5.
        /// </summary>
        private const float k_InterceptScore = 5f;
        private const float k_ThreatRange = 3f;
        private const float k_MaxShotDistance = 8f;
        private const float k_InterceptDistance = 3f;

        /// <summary>
        ///     Tells you how good of a defensive position the given (x,z) position is at the time
        ///     of evaluation.  Used in defensive support and wandering calculations.
        /// </summary>
        /// <returns>Interception value; higher is better.</returns>
        public static float GetDefensiveSpotScore(HockeyModules.DataModel.Vector position, HockeyModules.DataModel.ETeam team, GamePhysicsModel model)
        {
            float result = 0;

            // Calculate the point on the puck's line to the net closest to the position we are
            // determining a score for, then score that based on the distance to that point.
            result += InterceptScore(position, team, model);
            return (result);
        }

        /// <summary>
        ///     Tells you how good of an offensive position the given (x,?,z) position is at the time
        ///     of evaluation.  Used in offensive support and wandering calculations.
        /// </summary>
        /// <returns>Number from 0-10.</returns>
        public static float GetOffensiveSpotScore(HockeyModules.DataModel.Vector position, HockeyModules.DataModel.ETeam team, GamePhysicsModel model)
        {
            float result = 0;
            // The side test flips for the Away team because the teams attack opposite ends along
            // x.
            bool left = team == ETeam.Away ? position.x > model.Puck.Position.x : position.x < model.Puck.Position.x;
            // The one-point bonus applies only outside the offensive zone, when on the given side
            // of the puck.
            if (AIHelpers.GetZone(team, position) < EZone.Offense && left)
                result += k_UpIce;

            result += IsOpenScore(position, team, model);

            bool pass = AIHelpers.IsPassSafe(model.Puck.Position, team, position);
            if (pass)
                result += k_CanPass;

            result += ShotScore(position, team, model);

            return (result);
        }

        /// <summary>
        ///     Compares the distance to the nearest player vs the calculated
        ///     "threatRange" to obtain a 0-3 "isOpenScore" which indicates the degree
        ///     to which the given position is clear of immediate threats.
        /// </summary>
        /// <returns>Floating point value between 0 and 3.</returns>
        private static float IsOpenScore(HockeyModules.DataModel.Vector position, HockeyModules.DataModel.ETeam team, GamePhysicsModel model, bool all = true)
        {
            // First() throws if the chosen player collection is empty.
            var players = all ? model.HockeyPlayers.SelectMany(x => x.Value) : model.HockeyPlayers[team];
            HockeyPlayerPhysics nearestPlayer = players.OrderBy(player => Vector.Distance(position, player.Position)).First();
            // The score grows with distance to the nearest player and caps at 3 once that player
            // is k_ThreatRange (3) away; e.g. 1.5 away gives 0.5 * 3 = 1.5.
            return (float)Math.Min((Vector.Distance(position, nearestPlayer.Position) / k_ThreatRange), 1.0f) * k_IsOpen;
        }

        /// <summary>
        ///     Assigns a "shotScore" based on how close the given position is to the
        ///     enemy net when the position is in the offensive zone.
        /// </summary>
        /// <returns>Scored position for shooting (0.0-2.0)</returns>
        private static float ShotScore(HockeyModules.DataModel.Vector position, HockeyModules.DataModel.ETeam team, GamePhysicsModel model)
        {
            if (AIHelpers.GetZone(team, position) != EZone.Offense)
                return (0f);

            // Net x is team value times -17, so the target depends on ETeam's underlying integer
            // values.
            HockeyModules.DataModel.Vector closestNetPos = new HockeyModules.DataModel.Vector((int)team * -17, 0, 0);
            float distance = (float)Vector.Distance(position, closestNetPos);
            // The score is 2 at the net and 0 at 8 or more away; e.g. 4 away gives (1 - 0.5) * 2 =
            // 1.
            return ((1f - Math.Min(1f, distance / k_MaxShotDistance)) * k_ShotQuality);
        }

        /// <summary>
        ///       Determines the point on the puck trajectory vector which is closest
        ///       to the given position, then obtains a score indicating whether the
        ///       interception point is within player reach of the position.  Higher
        ///       return value indicates a higher value interceptor for the given (x,z).
        /// </summary>
        /// <returns>Number indicating "interception value".</returns>
        private static float InterceptScore(HockeyModules.DataModel.Vector position, HockeyModules.DataModel.ETeam team, GamePhysicsModel model)
        {
            // Home defends against a line toward the away net, and the other team toward the home
            // net.
            NetPhysics net = (team == ETeam.Home) ? model.AwayNet : model.HomeNet;
            HockeyModules.DataModel.Vector closestPointOnLine = ClosestPointOnLine
            (
                model.Puck.Position,
                net.Position,
                position
            );
            float score = (1.0f - (float)Vector.Distance(closestPointOnLine, position) / k_InterceptDistance) * k_InterceptScore;
            return (score);
        }

        /// <summary>
        ///     Calculates the closest point on the puck trajectory vector (a line) to the
        ///     given position on the ice.
        /// </summary>
        /// <param name="vA">Puck position on ice plane.</param>
        /// <param name="vB">Closest net position on ice plane.</param>
        /// <param name="vPoint">Position to score.</param>
        /// <returns>Point on line from vA to vB closest to vPoint.</returns>
        private static HockeyModules.DataModel.Vector ClosestPointOnLine(HockeyModules.DataModel.Vector vA, HockeyModules.DataModel.Vector vB, HockeyModules.DataModel.Vector vPoint)
        {
            HockeyModules.DataModel.Vector vVector1 = vPoint - vA;
            HockeyModules.DataModel.Vector vVector2 = (vB - vA).NormalizeOrDefault();
            // Length of the segment, used to clamp the projection to the far end.
            double d = (vA - vB).Magnitude;

            // The projection length of the point along the puck-to-net direction.
            double t = Vector.DotProduct(vVector2, vVector1);

            // Clamping keeps the result on the segment: a projection before the puck returns the
            // puck and one past the net returns the net.
            if (t <= 0) return vA;
            if (t >= d) return vB;

            HockeyModules.DataModel.Vector vVector3 = vVector2 * t;
            HockeyModules.DataModel.Vector vClosestPoint = vA + vVector3;

            return vClosestPoint;
        }
    }
}
