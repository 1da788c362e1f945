// Stand-in for SendBird.PreviousMessageListQuery (SendBird SDK): pages back through a channel's messages, newest page first.
using System.Collections.Generic;

namespace SendBird
{
	public class PreviousMessageListQuery
	{
		public delegate void MessageListQueryResultHandler(List<BaseMessage> messages, SendBirdException e);

		readonly BaseChannel channel;
		/// <summary>How many of the channel's messages (counted from the oldest) are still before the pages loaded.</summary>
		int before = -1;

		internal PreviousMessageListQuery(BaseChannel channel)
		{
			this.channel = channel;
		}

		/// <summary>The (up to) limit messages before the last page, oldest first, or newest first if reverse.</summary>
		public void Load(int limit, bool reverse, MessageListQueryResultHandler handler)
		{
			if (before < 0)
				before = channel.messages.Count;
			int count = System.Math.Min(System.Math.Max(limit, 0), before);
			List<BaseMessage> page = channel.messages.GetRange(before - count, count);
			before -= count;
			if (reverse)
				page.Reverse();
			SendBirdClient.Dispatch(delegate { handler(page, null); });
		}
	}
}
