/*
 * Four skater roles, numbered 0 to 3 in the order declared.
 */
namespace HockeyModules.DataModel
{
    public enum ERole
    {
        Center,
        Right,
        LeftDefense,
        RightDefense
    }
}
