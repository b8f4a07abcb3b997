/*
 * Asks to leave a game, as two 4-byte ints, 8 bytes in all. PlayerId goes on the wire before
 * RequestId, the reverse of the field declarations, and Serialize and Deserialize must agree on
 * this.
 */
using System.IO;
using System.Linq;
using HockeyModules.Networking.Interfaces;

namespace HockeyModules.Networking.Dtos
{
	public struct LeaveGameRequest : ISerializable
	{
		public int RequestId;
		public int PlayerId;

		public void Deserialize(byte[] data)
		{
			using (MemoryStream stream = new MemoryStream(data))
			{
				using (BinaryReader reader = new BinaryReader(stream))
				{
					PlayerId = reader.ReadInt32();
					RequestId = reader.ReadInt32();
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
					wri.Write(RequestId);
				}

				return mem.ToArray();
			}

		}
	}
}
