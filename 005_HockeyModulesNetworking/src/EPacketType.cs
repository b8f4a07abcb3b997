/*
 * Identifies every kind of packet exchanged between client and server. Members take implicit
 * values starting at 0, so inserting or reordering a member shifts the value of every member after
 * it.
 */
namespace HockeyModules.Networking
{
    public enum EPacketType
    {
        InitRequest,
        InitResponse,
        ChatMessage,
        AuthRequest,
        AuthResponse,
        JoinRoomRequest,
        JoinRoomResponse,
        JoinGameRequest,
        JoinGameResponse,
        LeaveGameRequest,
        LeaveGameResponse,
        PlayerLeftRoom,
        PlayerJoinedRoom,
        PlayerJoinedGame,
        PlayerLeftGame,
        HockeyPlayerState,
        Input,
        GoalEvent,
        HitEvent,
        ResetEvent,
        FaceoffEvent,
        AdminCommandRequest,
        AdminCommandResponse,
        Emote
    }
}
