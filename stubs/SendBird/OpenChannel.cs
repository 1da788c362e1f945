// Stand-in for SendBird.OpenChannel (SendBird SDK): a public channel by URL; the local service opens one the first time its URL is asked for.
using System.Collections.Generic;

namespace SendBird
{
	public class OpenChannel : BaseChannel
	{
		public delegate void OpenChannelGetHandler(OpenChannel channel, SendBirdException e);
		public delegate void OpenChannelEnterHandler(SendBirdException e);
		public delegate void OpenChannelExitHandler(SendBirdException e);

		internal static readonly SortedDictionary<string, OpenChannel> channels = new SortedDictionary<string, OpenChannel>();

		OpenChannel(string url) : base(url, url)
		{
		}

		public override bool IsOpenChannel()
		{
			return true;
		}

		public static OpenChannelListQuery CreateOpenChannelListQuery()
		{
			return new OpenChannelListQuery();
		}

		public static void GetChannel(string channelUrl, OpenChannelGetHandler handler)
		{
			OpenChannel channel = Find(channelUrl);
			SendBirdClient.Load();
			SendBirdClient.Dispatch(delegate { handler(channel, null); });
		}

		// The channel of that URL, opened if it is new.
		internal static OpenChannel Find(string channelUrl)
		{
			OpenChannel channel;
			if (!channels.TryGetValue(channelUrl, out channel))
			{
				channel = new OpenChannel(channelUrl);
				channels.Add(channelUrl, channel);
			}
			return channel;
		}

		public void Enter(OpenChannelEnterHandler handler)
		{
			SendBirdClient.Dispatch(delegate { handler(null); });
		}

		public void Exit(OpenChannelExitHandler handler)
		{
			SendBirdClient.Dispatch(delegate { handler(null); });
		}
	}
}
