/*
 * Three goalie states, numbered 0 to 2 in declared order.
 */
namespace HockeyModules.DataModel
{
    public enum EGoalieState
    {
        Tracking,
        Stunned,
        Save
    }
}
