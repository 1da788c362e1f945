// Stand-in for SendBird.GroupChannelListQuery (SendBird SDK): lists the current user's group channels, all on the first page.
using System.Collections.Generic;

namespace SendBird
{
	public class GroupChannelListQuery
	{
		public delegate void GroupChannelListQueryResultHandler(List<GroupChannel> list, SendBirdException e);

		bool hasNext = true;

		internal GroupChannelListQuery()
		{
		}

		/// <summary>Whether channels without messages are listed.</summary>
		public bool IncludeEmpty { get; set; }

		public void Next(GroupChannelListQueryResultHandler handler)
		{
			List<GroupChannel> page = new List<GroupChannel>();
			if (hasNext)
			{
				SendBirdClient.Load();
				foreach (GroupChannel channel in GroupChannel.channels.Values)
					if (channel.members.Contains(SendBirdClient.CurrentUser.UserId) && (IncludeEmpty || channel.messages.Count > 0))
						page.Add(channel);
			}
			hasNext = false;
			SendBirdClient.Dispatch(delegate { handler(page, null); });
		}
	}
}
