/*
 * Zone and AI-state enums; EZone runs -1 to 1, ordered defense to offense.
 */
namespace Game
{
    public enum EZone
    {
        Defense = -1,
        Neutral,
        Offense
    }

    public enum EAIState
    {
        None,
        Forecheck,
        Breakout,
        Offense,
        Defense,
    }
}
