/*
 * Delivery guarantees a caller can request when sending a message.
 */
namespace HockeyModules.Networking.Interfaces
{
    public enum EDeliveryMethod 
    {
        Unreliable,
        UnreliableSequenced,
        ReliableUnordered,
        ReliableSequenced,
        ReliableOrdered
    }
}
