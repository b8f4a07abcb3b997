using System.IO;
using HockeyModules.Networking.Interfaces;

namespace HockeyModules.Networking.Dtos
{
	/// <summary>
	/// Wire form is RequestId, the command and the parameter count as Int32s, then each parameter
	/// as a length-prefixed string.
	/// </summary>
	public struct AdminCommandRequest : ISerializable
	{
		public int RequestId;
		public EAdminCommand RequestType;
		public int NumParameters;
		public string[] Parameters;

		public void Deserialize(byte[] data)
		{
			using (MemoryStream stream = new MemoryStream(data))
			{
				using (BinaryReader reader = new BinaryReader(stream))
				{
					RequestId = reader.ReadInt32();
					RequestType = (EAdminCommand) reader.ReadInt32();
					NumParameters = reader.ReadInt32();
					// Each string takes at least its one-byte length, so the count must fit what
					// remains.
					if (NumParameters < 0 || NumParameters > stream.Length - stream.Position)
					{
						throw new InvalidDataException();
					}
					Parameters = new string[NumParameters];
					for (int i = 0; i < NumParameters; i++)
					{
						Parameters[i] = reader.ReadString();
					}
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
					wri.Write((int) RequestType);
					wri.Write(NumParameters);
					for (int i = 0; i < NumParameters; i++)
					{
						wri.Write(Parameters[i]);
					}
				}

				return mem.ToArray();
			}
		}
	}
}
