/*
 * Three hit outcomes, Hit, Missed and Stamina, numbered 0 to 2.
 */
namespace HockeyModules.DataModel
{
    public enum EHitResult
    {
        Hit,
        Missed,
        Stamina
    }
}
