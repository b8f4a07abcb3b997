/*
 * Lists the administrative actions an admin command request can name.
 */
namespace HockeyModules.Networking.Dtos
{
    public enum EAdminCommand
    {
        SetAdmin,
        Kick,
        Ban,
        ClearBan
    }
}
