/*
 * Carries a single int code as four little-endian bytes, and Deserialize reads back exactly what
 * Serialize writes.
 */
using System.IO;
using System.Linq;
using HockeyModules.Networking.Interfaces;

namespace HockeyModules.Networking.Dtos
{
	public class AuthResponse : ISerializable
	{
		public int Code;
		
		public void Deserialize(byte[] data)
		{
			using (MemoryStream stream = new MemoryStream(data))
			{
				using (BinaryReader reader = new BinaryReader(stream))
				{
					Code = reader.ReadInt32();
				}
			}
		}

		public byte[] Serialize()
		{
			using (MemoryStream mem = new MemoryStream())
			{
				using (BinaryWriter wri = new BinaryWriter(mem))
				{
					wri.Write(Code);
				}

				return mem.ToArray();
			}
		}
	}
}
