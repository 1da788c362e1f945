// Stand-in for SendBird.GroupChannel (SendBird SDK): a members-only channel (the guild's); the service creates them, so the local user is in none until one is made.
using System.Collections.Generic;

namespace SendBird
{
	public class GroupChannel : BaseChannel
	{
		public delegate void GroupChannelLeaveHandler(SendBirdException e);

		/// <summary>The group channels the current user is a member of.</summary>
		internal static readonly List<GroupChannel> myChannels = new List<GroupChannel>();

		GroupChannel(string url, string name) : base(url, name)
		{
		}

		public override bool IsGroupChannel()
		{
			return true;
		}

		public static GroupChannelListQuery CreateMyGroupChannelListQuery()
		{
			return new GroupChannelListQuery();
		}

		public void Leave(GroupChannelLeaveHandler handler)
		{
			myChannels.Remove(this);
			SendBirdClient.Dispatch(delegate { handler(null); });
		}
	}
}
