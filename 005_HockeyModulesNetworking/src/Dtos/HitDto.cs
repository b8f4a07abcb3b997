/*
 * Reports a hit as three 4-byte ints, Hitter, Victim and Result, for 12 bytes written and read in
 * that order. Result passes through as a bare int and is not checked here.
 */
using System.IO;
using System.Linq;
using HockeyModules.Networking.Interfaces;

namespace HockeyModules.Networking.Dtos
{
	public struct HitDto : ISerializable
	{
		public int Hitter;
		public int Victim;
		public int Result;

		public void Deserialize(byte[] data)
		{
			using (MemoryStream stream = new MemoryStream(data))
			{
				using (BinaryReader reader = new BinaryReader(stream))
				{
					Hitter = reader.ReadInt32();
					Victim = reader.ReadInt32();
					Result = reader.ReadInt32();
				}
			}
		}

		public byte[] Serialize()
		{
			using (MemoryStream mem = new MemoryStream())
			{
				using (BinaryWriter wri = new BinaryWriter(mem))
				{
					wri.Write(Hitter);
					wri.Write(Victim);
					wri.Write(Result);
				}

				return mem.ToArray();
			}
		}
	}
}
