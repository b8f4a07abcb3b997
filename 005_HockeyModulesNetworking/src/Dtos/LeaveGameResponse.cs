/*
 * Answers a leave request with a one-byte Success flag, then PlayerId and RequestId as ints, 9
 * bytes in all. The wire order differs from the declaration order and both methods must follow it;
 * ReadBoolean reads any nonzero byte as true.
 */
using System.IO;
using System.Linq;
using HockeyModules.Networking.Interfaces;

namespace HockeyModules.Networking.Dtos
{
	public struct LeaveGameResponse : ISerializable
	{
		public int RequestId;
		public bool Success;
		public int PlayerId;
		public void Deserialize(byte[] data)
		{
			using (MemoryStream stream = new MemoryStream(data))
			{
				using (BinaryReader reader = new BinaryReader(stream))
				{
					Success = reader.ReadBoolean();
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
					wri.Write(Success);
					wri.Write(PlayerId);
					wri.Write(RequestId);
				}

				return mem.ToArray();
			}
		}
	}
}
