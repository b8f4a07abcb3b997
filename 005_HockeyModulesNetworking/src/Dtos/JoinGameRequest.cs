/*
 * Asks to join a game on a team, sending RequestId, PlayerId, Team and AutoAim as 4-byte ints, 16
 * bytes in all.
 */
using System.IO;
using System.Linq;
using HockeyModules.Networking.Interfaces;

namespace HockeyModules.Networking.Dtos
{
	public struct JoinGameRequest : ISerializable
	{
		public int RequestId;
		public int PlayerId;
		public int Team;
		public bool AutoAim;

		public void Deserialize(byte[] data)
		{
			using (MemoryStream stream = new MemoryStream(data))
			{
				using (BinaryReader reader = new BinaryReader(stream))
				{
					RequestId = reader.ReadInt32();
					PlayerId = reader.ReadInt32();
					Team = reader.ReadInt32();
					// AutoAim travels as 1 or 0, and on read only exactly 1 gives true; any other
					// value gives false.
					AutoAim = reader.ReadInt32() == 1;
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
					wri.Write(PlayerId);
					wri.Write(Team);
					wri.Write(AutoAim ? 1 : 0);
				}

				return mem.ToArray();
			}

		}
	}
}
