/*
 * Holds a body's 2D position and velocity as four floats, 16 bytes written and read in X, Y order.
 * HockeyPlayerDto slices this record by Marshal.SizeOf(RigidbodyDto), which for four floats is
 * also 16, so the two must stay equal.
 */
using System.IO;
using System.Linq;
using HockeyModules.Networking.Interfaces;

namespace HockeyModules.Networking.Dtos
{
	public struct RigidbodyDto : ISerializable
	{
		public float PositionX;
		public float PositionY;
		public float VelocityX;
		public float VelocityY;

		public void Deserialize(byte[] data)
		{
			using (MemoryStream stream = new MemoryStream(data))
			{
				using (BinaryReader reader = new BinaryReader(stream))
				{
					PositionX = reader.ReadSingle();
					PositionY = reader.ReadSingle();
					VelocityX = reader.ReadSingle();
					VelocityY = reader.ReadSingle();
				}
			}
		}

		public byte[] Serialize()
		{
			using (MemoryStream mem = new MemoryStream())
			{
				using (BinaryWriter wri = new BinaryWriter(mem))
				{
					wri.Write(PositionX);
					wri.Write(PositionY);
					wri.Write(VelocityX);
					wri.Write(VelocityY);
				}

				return mem.ToArray();
			}
		}
	}
}
