/*
 * Pairs an emote kind with a player id in 8 bytes, with the enum sent as its int value.
 */
using System.IO;
using HockeyModules.DataModel;
using HockeyModules.Networking.Interfaces;

namespace HockeyModules.Networking.Dtos
{
	public struct EmoteDto : ISerializable
	{
		public EEmote EmoteType;
		public int PlayerId;

		public void Deserialize(byte[] data)
		{
			using (MemoryStream stream = new MemoryStream(data))
			{
				using (BinaryReader reader = new BinaryReader(stream))
				{
					// The cast does not check the value, so an int with no matching EEmote member
					// is kept as is.
					EmoteType = (EEmote) reader.ReadInt32();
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
					wri.Write((int) EmoteType);
					wri.Write(PlayerId);
				}

				return mem.ToArray();
			}
		}
	}
}
