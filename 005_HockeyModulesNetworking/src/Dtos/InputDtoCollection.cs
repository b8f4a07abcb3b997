/*
 * Sends several InputDto samples as a count followed by that many 28-byte entries.
 */
using System.IO;
using System.Linq;
using HockeyModules.Networking.Interfaces;

namespace HockeyModules.Networking.Dtos
{
	public struct InputDtoCollection : ISerializable
	{
		public int NumInputs;
		public InputDto [] Inputs;

		public byte[] Serialize()
		{
			using (MemoryStream mem = new MemoryStream())
			{
				using (BinaryWriter wri = new BinaryWriter(mem))
				{
					wri.Write(NumInputs);
					// Loops by NumInputs, so Inputs needs at least that many entries.
					for (int i = 0; i < NumInputs; i++)
					{
						wri.Write(Inputs[i].Serialize());
					}
				}

				return mem.ToArray();
			}
		}

		public void Deserialize(byte[] data)
		{
			using (MemoryStream stream = new MemoryStream(data))
			{
				using (BinaryReader reader = new BinaryReader(stream))
				{
					NumInputs = reader.ReadInt32();
					// Caps the count by the remaining bytes over 28, so 60 bytes left after the
					// count allows at most 2 entries, and a larger count throws
					// InvalidDataException.
					if (NumInputs < 0 || NumInputs > (stream.Length - stream.Position) / InputDto.SIZE_OF_STRUCT)
					{
						throw new InvalidDataException();
					}
					Inputs = new InputDto[NumInputs];
					for (int i = 0; i < NumInputs; i++)
					{
						Inputs[i].Deserialize(reader.ReadBytes(InputDto.SIZE_OF_STRUCT));
					}
				}
			}
		}
	}
}
