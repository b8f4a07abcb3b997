/*
 * A received message that exposes its sending connection and raw payload.
 */
namespace HockeyModules.Networking.Interfaces
{
    public interface IMessage
    {
        string Description();
        IConnection Connection { get;}
        byte[] Data { get; }
        
    }
}
