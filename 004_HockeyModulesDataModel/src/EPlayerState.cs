/*
 * Four skater states, numbered 0 to 3 in the order declared.
 */
namespace HockeyModules.DataModel
{
    public enum EPlayerState
    {
        Skating,
        Falling,
        Shooting,
        FaceOff
    }
}
