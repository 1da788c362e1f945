// Stand-in for SendBird.GroupChannel (SendBird SDK): a members-only channel (the guild's); the game server has the service put a guild's members in it, which the local service stands for by making the user's channel when the user first looks for it.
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

		// The channel the game server had the service put the current user in (the game asks for it once in a guild).
		internal static void Join(User user)
		{
			if (myChannels.Count == 0 && user != null)
				myChannels.Add(new GroupChannel("guild_" + user.UserId, "Guild"));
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
