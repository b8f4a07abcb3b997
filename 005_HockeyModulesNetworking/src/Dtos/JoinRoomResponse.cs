/*
 * Carries the server's answer to a join-room request as a fixed-length byte array. The wire order
 * is Success, PlayerId, RequestId, which differs from the field declaration order, and both
 * methods must keep it.
 */
using System.IO;
using HockeyModules.Networking.Interfaces;

namespace HockeyModules.Networking.Dtos
{
    public struct JoinRoomResponse : ISerializable
    {
        public int RequestId;
        public bool Success;
        public int PlayerId;

        /// <summary>
        /// BinaryWriter writes a bool as one byte and each int as four, giving 1 + 4 * 2 = 9 bytes.
        /// </summary>
        public const int Size = 1 + sizeof(int) * 2;
        
        public void Deserialize(byte[] data)
        {
            using (var stream = new MemoryStream(data))
            {
                using (var reader = new BinaryReader(stream))
                {
                    Success = reader.ReadBoolean();
                    PlayerId = reader.ReadInt32();
                    RequestId = reader.ReadInt32();
                }
            }
        }
        public byte[] Serialize()
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = new BinaryWriter(stream))
                {
                    writer.Write(Success);
                    writer.Write(PlayerId);
                    writer.Write(RequestId);
                }

                return stream.ToArray();
            }
        }
        
    }
}
