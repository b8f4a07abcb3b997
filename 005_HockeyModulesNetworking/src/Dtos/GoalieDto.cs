/*
 * Holds a goalie's position, state and stamina as two floats and two ints, 16 bytes in total.
 * GameStateDto reads each goalie as a Marshal.SizeOf(GoalieDto) slice, which for these four 4-byte
 * fields is also 16 bytes, so adding a field must keep both in step.
 */
using System.IO;
using System.Linq;
using HockeyModules.Networking.Interfaces;

namespace HockeyModules.Networking.Dtos
{
	public struct GoalieDto : ISerializable
	{
		public float PositionX;
		public float PositionY;
		public int State;
		public int Stamina;
		public void Deserialize(byte[] data)
		{
			using (MemoryStream stream = new MemoryStream(data))
			{
				using (BinaryReader reader = new BinaryReader(stream))
				{
					PositionX = reader.ReadSingle();
					PositionY = reader.ReadSingle();
					State = reader.ReadInt32();
					Stamina = reader.ReadInt32();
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
					wri.Write(State);
					wri.Write(Stamina);
				}

				return mem.ToArray();
			}
		}
	}
}
