/*
 * Marks a goalie only by the team it plays for.
 */
namespace HockeyModules.DataModel
{
    public class Goalie
    {
        public ETeam Team;
    }
}
