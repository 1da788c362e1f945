// Stand-in for SendBird.GroupChannel (SendBird SDK): a members-only channel (the guild's); the game server has the service put a guild's members in it (the service's ChannelsFile).
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace SendBird
{
	public class GroupChannel : BaseChannel
	{
		public delegate void GroupChannelLeaveHandler(SendBirdException e);

		/// <summary>The service's group channels, by URL.</summary>
		internal static readonly SortedDictionary<string, GroupChannel> channels = new SortedDictionary<string, GroupChannel>();

		/// <summary>The users (by id) in the channel.</summary>
		internal readonly List<string> members = new List<string>();

		GroupChannel(string url, string name) : base(url, name)
		{
		}

		public override bool IsGroupChannel()
		{
			return true;
		}

		// The channel of that URL, as the service made it.
		internal static GroupChannel Find(string url, string name)
		{
			GroupChannel channel;
			if (!channels.TryGetValue(url, out channel))
			{
				channel = new GroupChannel(url, name);
				channels.Add(url, channel);
			}
			return channel;
		}

		public static GroupChannelListQuery CreateMyGroupChannelListQuery()
		{
			return new GroupChannelListQuery();
		}

		public void Leave(GroupChannelLeaveHandler handler)
		{
			SendBirdClient.Load();
			members.Remove(SendBirdClient.CurrentUser.UserId);
			SendBirdClient.Keep(this, kept => kept["Members"] = Members());
			SendBirdClient.Dispatch(delegate { handler(null); });
		}

		internal override void Read(JsonNode kept)
		{
			base.Read(kept);
			members.Clear();
			if (kept != null)
				members.AddRange(kept["Members"].AsArray().Select(m => (string)m));
		}

		internal override JsonObject Write()
		{
			JsonObject kept = base.Write();
			kept["Members"] = Members();
			return kept;
		}

		JsonArray Members()
		{
			return new JsonArray(members.Select(m => (JsonNode)m).ToArray());
		}
	}
}
