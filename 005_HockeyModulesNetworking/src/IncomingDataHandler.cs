using System.Collections.Generic;

namespace HockeyModules.Networking
{
	/// <summary>
	/// The peer queues what it receives for the handler registered for its DTO type; the handler
	/// processes its queue when ProcessMessageQueue is called.
	/// </summary>
	public abstract class IncomingDataHandler
	{
		private readonly Queue<IncomingData> m_Queue = new Queue<IncomingData>();

		protected abstract void Process(IncomingData data);

		public void Enqueue(IncomingData data)
		{
			m_Queue.Enqueue(data);
		}

		public void ProcessMessageQueue()
		{
			while (m_Queue.Count > 0)
			{
				Process(m_Queue.Dequeue());
			}
		}
	}
}
