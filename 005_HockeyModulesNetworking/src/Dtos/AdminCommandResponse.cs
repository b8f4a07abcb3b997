/*
 * Carries an admin command's outcome back, matched to its request by RequestId. Deserialize reads
 * the fields in the order Serialize writes them, so both must change together. Response must not
 * be null, since BinaryWriter.Write(string) throws on null.
 */
using System.IO;
using HockeyModules.Networking.Interfaces;

namespace HockeyModules.Networking.Dtos
{
	/// <summary>
	/// RequestId as an Int32, Success as one byte, then Response as a length-prefixed string.
	/// </summary>
	public struct AdminCommandResponse : ISerializable
	{
		public int RequestId;
		public bool Success;
		public string Response;

		public void Deserialize(byte[] data)
		{
			using (MemoryStream stream = new MemoryStream(data))
			{
				using (BinaryReader reader = new BinaryReader(stream))
				{
					RequestId = reader.ReadInt32();
					Success = reader.ReadBoolean();
					Response = reader.ReadString();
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
					wri.Write(Success);
					wri.Write(Response);
				}

				return mem.ToArray();
			}
		}
	}
}
