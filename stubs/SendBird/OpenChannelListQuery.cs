// Stand-in for SendBird.OpenChannelListQuery (SendBird SDK): lists the open channels, all on the first page.
using System.Collections.Generic;

namespace SendBird
{
	public class OpenChannelListQuery
	{
		public delegate void OpenChannelListQueryResultHandler(List<OpenChannel> channels, SendBirdException e);

		bool hasNext = true;

		internal OpenChannelListQuery()
		{
		}

		public void Next(OpenChannelListQueryResultHandler handler)
		{
			List<OpenChannel> page = new List<OpenChannel>();
			SendBirdClient.Load();
			if (hasNext)
				page.AddRange(OpenChannel.channels.Values);
			hasNext = false;
			SendBirdClient.Dispatch(delegate { handler(page, null); });
		}
	}
}
