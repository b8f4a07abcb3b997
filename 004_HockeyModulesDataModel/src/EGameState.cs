/*
 * Match states from BeforeStart to Gameover, numbered 0 to 6.
 */
namespace HockeyModules.DataModel
{
    public enum EGameState
    {
        BeforeStart,
        Warmup,
        Faceoff,
        Play,
        Goal,
        Intermission,
        Gameover
    }
}
