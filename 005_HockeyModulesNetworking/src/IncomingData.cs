using HockeyModules.Networking.Interfaces;

namespace HockeyModules.Networking
{
	/// <summary>
	/// A received DTO and the connection it came from.
	/// </summary>
	public class IncomingData
	{
		public ISerializable Data;
		public IConnection Sender;
	}
}
