/*
 * Answers a join request with a success flag, player id, request id, team and color id. Success
 * goes first as a one-byte bool, followed by four ints, 17 bytes in all. The wire puts PlayerId
 * before RequestId, unlike the declarations, so both methods must keep this order.
 */
using System.IO;
using System.Linq;
using HockeyModules.Networking.Interfaces;

namespace HockeyModules.Networking.Dtos
{
	public struct JoinGameResponse : ISerializable
	{
		//encapsulates someone joining a hockey game lobby. left, right, spectator of course.

		public int RequestId;
		public bool Success;
		public int PlayerId;
		public int Team;
		public int ColorId;

		public void Deserialize(byte[] data)
		{
			using (MemoryStream stream = new MemoryStream(data))
			{
				using (BinaryReader reader = new BinaryReader(stream))
				{
					// ReadBoolean treats any nonzero byte as true.
					Success = reader.ReadBoolean();
					PlayerId = reader.ReadInt32();
					RequestId = reader.ReadInt32();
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
					wri.Write(Success);
					wri.Write(PlayerId);
					wri.Write(RequestId);
					wri.Write(Team);
					wri.Write(ColorId);
				}

				return mem.ToArray();
			}
		}
	}
}
