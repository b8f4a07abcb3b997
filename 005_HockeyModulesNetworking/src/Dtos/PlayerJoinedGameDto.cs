/*
 * Places a player on a team with a color, sending PlayerId, Team and ColorId as three 4-byte ints.
 */
using System.Linq;
using System.IO;
using HockeyModules.Networking.Interfaces;

namespace HockeyModules.Networking.Dtos
{
	public class PlayerJoinedGameDto : ISerializable
	{
		public int PlayerId;
		public int Team;
		public int ColorId;

		public void Deserialize(byte[] data)
		{
			using (MemoryStream stream = new MemoryStream(data))
			{
				using (BinaryReader reader = new BinaryReader(stream))
				{
					PlayerId = reader.ReadInt32();
					Team = reader.ReadInt32();
					ColorId = reader.ReadInt32();
				}
			}
		}
		
		public byte[] Serialize()
		{
			using (MemoryStream mem = new MemoryStream())
			{
				using (BinaryWriter wri = new BinaryWriter(mem))
				{
					wri.Write(PlayerId);
					wri.Write(Team);
					wri.Write(ColorId);
				}

				return mem.ToArray();
			}
		}

		/// <summary>
		/// 12 is the byte length of those three ints. InitResponse slices each entry by this value
		/// and divides the remaining bytes by it, so it must change with the layout.
		/// </summary>
		public static int Size = 12;
	}
}
