/*
 * Converts one hockey player's attributes to and from a byte array for sending over the network.
 * Serialize writes the name first, followed by the numeric fields in a fixed sequence, and
 * Deserialize reads them back in that same sequence, so the wire layout depends only on the order
 * of these calls and not on the field declaration order. Any field added to one method has to be
 * added at the same position in the other.
 */
using System.IO;
using HockeyModules.Networking.Interfaces;

namespace HockeyModules.Networking.Dtos.GameModel
{
    public struct HockeyPlayerModelDto : ISerializable
    {
        public float MaxSpeed;
        public float CheckPower;
        public float ShotPower;
        public float PassPower;
        public int MaxStamina;
        public float ShotAccuracy;
        public float PassAccuracy;
        public int Role;
        public int Team;
        public int Number;
        public string Name;
        public static int Size = 104;

        /// <summary>
        /// Reads fields strictly in the order Serialize writes them; BinaryReader throws
        /// EndOfStreamException if the data is shorter than this layout.
        /// </summary>
        public void Deserialize(byte[] data)
        {
            using (var stream = new MemoryStream(data))
            {
                using (var reader = new BinaryReader(stream))
                {
                    Name = DtoHelpers.ReadString(reader);
                    MaxSpeed = reader.ReadSingle();
                    CheckPower = reader.ReadSingle();
                    ShotPower = reader.ReadSingle();
                    PassPower = reader.ReadSingle();
                    MaxStamina = reader.ReadInt32();
                    ShotAccuracy = reader.ReadSingle();
                    PassAccuracy = reader.ReadSingle();
                    Role = reader.ReadInt32();
                    Team = reader.ReadInt32();
                    Number = reader.ReadInt32();
                }
            }
        }
        public byte[] Serialize()
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = new BinaryWriter(stream))
                {
                    // The name goes first, through the shared string helper, so readers must
                    // consume it before any of the fixed-size fields.
                    DtoHelpers.WriteString(Name, writer);
                    writer.Write(MaxSpeed);
                    writer.Write(CheckPower);
                    writer.Write(ShotPower);
                    writer.Write(PassPower);
                    writer.Write(MaxStamina);
                    writer.Write(ShotAccuracy);
                    writer.Write(PassAccuracy);
                    writer.Write(Role);
                    writer.Write(Team);
                    writer.Write(Number);
                }

                // The writer is disposed before this line, which flushes it, and
                // MemoryStream.ToArray still returns the bytes after the stream has been closed.
                return stream.ToArray();
            }
        }
    }
}
