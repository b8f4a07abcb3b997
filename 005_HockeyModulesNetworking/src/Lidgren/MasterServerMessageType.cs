/*
 * Message kinds exchanged with the master server for host listing.
 */
namespace HockeyModules.Networking.Lidgren
{
    public enum MasterServerMessageType
    {
        RegisterHost,
        DeregisterHost,
        RequestHostList,
        RequestIntroduction
    }
}
