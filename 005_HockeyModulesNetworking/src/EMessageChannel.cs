/*
 * Names the logical channels that messages are sent on.
 */
namespace HockeyModules.Networking
{
    public enum EMessageChannel
    {
        Chat,
        GameState,
        Input,
        Initialization,
        GameEvents,
        ServerEvents,
        Default,
        Client
    }
}
