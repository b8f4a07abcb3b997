/*
 * A room join request that carries the player's name and a RequestId. Deserialize reads the fields
 * in the order Serialize writes them.
 */
using System.IO;
using HockeyModules.Networking.Interfaces;

namespace HockeyModules.Networking.Dtos
{
	/// <summary>
	/// RequestId as an Int32, then the name as a length-prefixed string.
	/// </summary>
	public class JoinRoomRequest : ISerializable
	{
		public int RequestId;
		public string PlayerName;

		public void Deserialize(byte[] data)
		{
			using (MemoryStream stream = new MemoryStream(data))
			{
				using (BinaryReader reader = new BinaryReader(stream))
				{
					RequestId = reader.ReadInt32();
					PlayerName = reader.ReadString();
				}
			}
		}

		public byte[] Serialize()
		{
			using (MemoryStream mem = new MemoryStream())
			{
				using (BinaryWriter wri = new BinaryWriter(mem))
				{
					wri.Write(RequestId);
					// A null PlayerName makes BinaryWriter.Write throw ArgumentNullException, so
					// it must be set before serializing.
					wri.Write(PlayerName);
				}

				return mem.ToArray();
			}
		}
	}
}
