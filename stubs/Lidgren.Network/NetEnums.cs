// Stand-in replacement for the Lidgren networking library (Lidgren.Network): the enums its callers use.
namespace Lidgren.Network
{
    public enum NetIncomingMessageType
    {
        StatusChanged,
        UnconnectedData,
        ConnectionApproval,
        Data,
        VerboseDebugMessage,
        DebugMessage,
        WarningMessage,
        ErrorMessage,
        NatIntroductionSuccess
    }

    /// <summary>
    /// A StatusChanged message holds the status as one byte, then the reason as a string.
    /// </summary>
    public enum NetConnectionStatus
    {
        InitiatedConnect,
        Connected,
        Disconnected
    }

    /// <summary>
    /// Sequenced drops a message older than the newest one received on its channel; Ordered
    /// holds later messages back until the earlier ones arrive.
    /// </summary>
    public enum NetDeliveryMethod
    {
        Unreliable,
        UnreliableSequenced,
        ReliableUnordered,
        ReliableSequenced,
        ReliableOrdered
    }
}
