/*
 * Sends a sender name and message text, each written by BinaryWriter as a length-prefixed UTF-8
 * string. Neither field has a fixed size, so Deserialize must read them in the same order.
 */
using System.IO;
using System.Linq;
using HockeyModules.Networking.Interfaces;

namespace HockeyModules.Networking.Dtos
{
	public class ChatMessageDto : ISerializable
	{
		public string Name;
		public string Message;

		public void Deserialize(byte[] data)
		{
			using (MemoryStream mem = new MemoryStream(data))
			{
				using (BinaryReader reader = new BinaryReader(mem))
				{
					Name = reader.ReadString();
					Message = reader.ReadString();
				}
			}
		}

		public byte[] Serialize()
		{
			using (MemoryStream mem = new MemoryStream())
			{
				using (BinaryWriter wri = new BinaryWriter(mem))
				{
					// BinaryWriter throws on a null string, so both fields must be set before
					// serializing.
					wri.Write(Name);
					wri.Write(Message);
				}

				return mem.ToArray();
			}
		}
	}
}
