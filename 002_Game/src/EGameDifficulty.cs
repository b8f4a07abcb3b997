/*
 * Two game difficulty levels, Easy then Normal, with default enum values.
 */
namespace Game
{
    public enum EGameDifficulty
    {
        Easy,
        Normal
    }
}
