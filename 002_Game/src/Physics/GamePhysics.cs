/*
 * Delegate signatures for goal-scored, puck-scored and puck-received event handlers.
 */
namespace Game.Physics
{
    public delegate void OnGoalScoredHandler();
    public delegate void OnPuckScoredHandler();
    public delegate void OnPuckReceivedHandler(HockeyPlayerPhysics player);
}
