/*
 * Puck state for rendering: whether it is loose, plus its position and velocity.
 */
using HockeyModules.DataModel;

namespace HockeyModules.ClientApi.CacheObjects
{
    public class PuckViewModel
    {
        public bool Loose;
        public Vector Position;
        public Vector Velocity;
    }
}
