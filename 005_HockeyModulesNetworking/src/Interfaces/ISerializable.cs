/*
 * Contract that every DTO uses to convert itself to and from bytes.
 */
namespace HockeyModules.Networking.Interfaces
{
    public interface ISerializable
    {
        byte[] Serialize();
        void Deserialize(byte[] data);
    }
}
