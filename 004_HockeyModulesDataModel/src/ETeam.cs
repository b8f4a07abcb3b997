/*
 * Home is -1 and Away +1, so the sign places each team's end.
 */
namespace HockeyModules.DataModel
{
    public enum ETeam
    {
        Home = -1,
        None = 0,
        Away = 1
    }
}
