/*
 * Carries SelectedPlayer as a 4-byte int and then Charge as a 4-byte float, 8 bytes in all, read
 * back in the same order.
 */
using System.IO;
using System.Linq;
using HockeyModules.Networking.Interfaces;

namespace HockeyModules.Networking.Dtos
{
	public struct PlayerControlsDto : ISerializable
	{
		public int SelectedPlayer;
		public float Charge;

		public void Deserialize(byte[] data)
		{
			using (MemoryStream stream = new MemoryStream(data))
			{
				using (BinaryReader reader = new BinaryReader(stream))
				{
					SelectedPlayer = reader.ReadInt32();
					Charge = reader.ReadSingle();
				}
			}
		}

		public byte[] Serialize()
		{
			using (MemoryStream mem = new MemoryStream())
			{
				using (BinaryWriter wri = new BinaryWriter(mem))
				{
					wri.Write(SelectedPlayer);
					wri.Write(Charge);
				}

				return mem.ToArray();
			}
		}
	}
}
