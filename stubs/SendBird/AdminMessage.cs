// Stand-in for SendBird.AdminMessage (SendBird SDK): a notice from the service's administrators; the local service sends none.
namespace SendBird
{
	public class AdminMessage : BaseMessage
	{
		AdminMessage(long messageId, string channelUrl) : base(messageId, channelUrl)
		{
		}
	}
}
