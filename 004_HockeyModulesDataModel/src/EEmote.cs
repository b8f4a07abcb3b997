/*
 * Four emotes, numbered 0 to 3 in the order declared.
 */
namespace HockeyModules.DataModel
{
    public enum EEmote
    {
        Hello,
        Nice,
        Taunt,
        Sorry
    }
}
