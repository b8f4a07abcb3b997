/*
 * Converts a team's name and three colours to and from bytes. The layout is the name, then the
 * primary, secondary and tertiary colours in that order, and each colour is three components. The
 * two private helpers keep the colour encoding identical on both sides, so changing one helper
 * without the other breaks the round trip.
 */
using System.IO;
using HockeyModules.DataModel;
using HockeyModules.Networking.Interfaces;

namespace HockeyModules.Networking.Dtos.GameModel
{
    public struct TeamDto : ISerializable
    {
        public string Name;
        public TeamColor PrimaryColor;
        public TeamColor SecondaryColor;
        public TeamColor TertiaryColor;

        public static int Size = 100;

        public void Deserialize(byte[] data)
        {
            using (var stream = new MemoryStream(data))
            {
                using (var reader = new BinaryReader(stream))
                {
                    // The name must be read before the colours because Serialize writes it first.
                    Name = DtoHelpers.ReadString(reader);
                    PrimaryColor =ReadTeamColor(reader);
                    SecondaryColor =ReadTeamColor(reader);
                    TertiaryColor =ReadTeamColor(reader);
                }
            }
        }

        public byte[] Serialize()
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = new BinaryWriter(stream))
                {
                    DtoHelpers.WriteString(Name, writer);
                    WriteTeamColor(PrimaryColor, writer);
                    WriteTeamColor(SecondaryColor, writer);
                    WriteTeamColor(TertiaryColor, writer);
                }

                return stream.ToArray();
            }
        }
        
        private void WriteTeamColor(TeamColor color, BinaryWriter writer)
        {
            // Red, Green, Blue is the component order that ReadTeamColor consumes.
            writer.Write(color.Red);
            writer.Write(color.Green);
            writer.Write(color.Blue);
        }

        private TeamColor ReadTeamColor(BinaryReader reader)
        {
            // C# evaluates arguments left to right, so the three reads consume the components in
            // the order they appear in the stream.
            return new TeamColor(reader.ReadSingle(),reader.ReadSingle(),reader.ReadSingle());
        }
    }
}
