/*
 * Carries a login name as a 4-byte byte count followed by the name in UTF-16 (Encoding.Unicode),
 * space-padded to 64 characters first, so a short name takes 128 bytes. Deserialize reads the
 * count, decodes that many bytes and trims the trailing padding.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using HockeyModules.Networking.Interfaces;

namespace HockeyModules.Networking.Dtos
{
	public struct AuthRequest : ISerializable
	{
		public string Name;
		public int NameLength;

		public const int Size = 68;
		public void Deserialize(byte[] data)
		{
			using (MemoryStream stream = new MemoryStream(data))
			{
				using (BinaryReader reader = new BinaryReader(stream))
				{
					NameLength = reader.ReadInt32();
					// A negative count, or one past the bytes left, throws here instead of
					// yielding a short name.
					if (NameLength < 0 || NameLength > stream.Length - stream.Position)
					{
						throw new InvalidDataException();
					}
					var nameBytes = reader.ReadBytes(NameLength);
					Name = Encoding.Unicode.GetString(nameBytes).TrimEnd();
				}
			}
		}

		public byte[] Serialize()
		{
			using (MemoryStream mem = new MemoryStream())
			{
				using (BinaryWriter wri = new BinaryWriter(mem))
				{
					var resizedName = Name.PadRight(64);
					var bytes = Encoding.Unicode.GetBytes(resizedName);
					wri.Write(bytes.Length);
					wri.Write(bytes);
				}

				return mem.ToArray();
			}
		}
	}
}
