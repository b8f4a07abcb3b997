/*
 * Announces that a player left the room. Packet maps its own type byte to this struct, since the
 * layout matches PlayerLeftGameDto.
 */
using System.IO;
using HockeyModules.Networking.Interfaces;

namespace HockeyModules.Networking.Dtos
{
	/// <summary>
	/// Four bytes, the player's room id as an Int32.
	/// </summary>
	public struct PlayerLeftRoomDto : ISerializable
	{
		public int PlayerId;

		public void Deserialize(byte[] data)
		{
			using (MemoryStream stream = new MemoryStream(data))
			{
				using (BinaryReader reader = new BinaryReader(stream))
				{
					// A short buffer throws EndOfStreamException, which LidgrenPeer.Dispatch
					// catches and logs as a dropped packet.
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
					wri.Write(PlayerId);
				}

				return mem.ToArray();
			}
		}
	}
}
