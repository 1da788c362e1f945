// Stand-in for UnityEngine.Ping (Unity engine): a real ICMP echo to the address; time is -1 until it answers or when it fails.
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class Ping
	{
		readonly Task<PingReply> m_Reply;

		public Ping(string address)
		{
			try
			{
				m_Reply = new System.Net.NetworkInformation.Ping().SendPingAsync(address, 1000);
			}
			catch (System.Exception)
			{
				m_Reply = Task.FromResult<PingReply>(null);
			}
		}

		public bool isDone { get { return m_Reply.IsCompleted; } }

		// The round trip in milliseconds, or -1.
		public int time
		{
			get
			{
				if (!m_Reply.IsCompleted || m_Reply.IsFaulted || m_Reply.IsCanceled) return -1;
				PingReply reply = m_Reply.Result;
				return reply != null && reply.Status == IPStatus.Success ? (int)reply.RoundtripTime : -1;
			}
		}
	}
}
