/*
 * A reset signal with no payload: only the Packet type byte travels.
 */
using HockeyModules.Networking.Interfaces;

namespace HockeyModules.Networking.Dtos
{
	public struct ResetDto : ISerializable
	{
		public void Deserialize(byte[] data)
		{
		}

		public byte[] Serialize()
		{
			return new byte[0];
		}
	}
}
