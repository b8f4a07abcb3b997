using System.IO;
using System.Runtime.InteropServices;
using HockeyModules.Networking.Interfaces;

namespace HockeyModules.Networking.Dtos
{
	/// <summary>
	/// Twenty bytes: Loose as an Int32, then the 16-byte RigidbodyDto. This matches
	/// Marshal.SizeOf(PuckDto), since a bool marshals as four bytes, and GameStateDto reads the
	/// puck by that size.
	/// </summary>
	public struct PuckDto : ISerializable
	{
		public bool Loose;
		public RigidbodyDto Rigidbody;

		public void Deserialize(byte[] data)
		{
			using (MemoryStream stream = new MemoryStream(data))
			{
				using (BinaryReader reader = new BinaryReader(stream))
				{
					Loose = reader.ReadInt32() != 0;
					Rigidbody.Deserialize(reader.ReadBytes(Marshal.SizeOf(typeof(RigidbodyDto))));
				}
			}
		}

		public byte[] Serialize()
		{
			using (MemoryStream mem = new MemoryStream())
			{
				using (BinaryWriter wri = new BinaryWriter(mem))
				{
					wri.Write(Loose ? 1 : 0);
					wri.Write(Rigidbody.Serialize());
				}

				return mem.ToArray();
			}
		}
	}
}
