/*
 * Announces a player in the room by name and id: a 4-byte byte count, the name in ASCII padded
 * with spaces to 64 characters, then PlayerId. Deserialize reads the count, the name bytes and the
 * id in that order, trimming the padding.
 */
using System;
using System.Linq;
using System.IO;
using HockeyModules.Networking.Interfaces;
using System.Text;

namespace HockeyModules.Networking.Dtos
{
	public class PlayerJoinedRoomDto : ISerializable
	{
		public int PlayerId;
		public string Name;
		public int NameLength;

		/// <summary>
		/// 72 = 4 + 64 + 4 for a name of at most 64 characters, so "Ann" pads to 64 name bytes.
		/// </summary>
		public const int Size = 72;
		public void Deserialize(byte[] data)
		{
			using (MemoryStream stream = new MemoryStream(data))
			{
				using (BinaryReader reader = new BinaryReader(stream))
				{
					NameLength = reader.ReadInt32();
					// Rejects a count that is negative or larger than the bytes left.
					if (NameLength < 0 || NameLength > stream.Length - stream.Position)
					{
						throw new InvalidDataException();
					}
					var nameBytes = reader.ReadBytes(NameLength);
					Name = Encoding.ASCII.GetString(nameBytes).TrimEnd();
					PlayerId = reader.ReadInt32();
				}
			}
		}
		
		public byte[] Serialize()
		{
			using (MemoryStream mem = new MemoryStream())
			{
				using (BinaryWriter wri = new BinaryWriter(mem))
				{
					var resizedName = Name.PadRight(64);
					var bytes = Encoding.ASCII.GetBytes(resizedName);
					wri.Write(bytes.Length);
					wri.Write(bytes);
					wri.Write(PlayerId);
				}

				return mem.ToArray();
			}
		}
	}
}
