// Stand-in for SendBird.BaseMessage (SendBird SDK): a message of a channel (made from its JSON, or by the local channel when sent).
using SendBird.SBJson;

namespace SendBird
{
	public class BaseMessage
	{
		internal readonly long messageId;
		internal readonly string channelUrl;

		protected BaseMessage(JsonElement json)
		{
			messageId = json.GetLong("msg_id");
			channelUrl = json.GetString("channel_url");
		}

		internal BaseMessage(long messageId, string channelUrl)
		{
			this.messageId = messageId;
			this.channelUrl = channelUrl;
		}
	}
}
