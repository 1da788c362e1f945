// Stand-in for SendBird.UserMessage (SendBird SDK): a message a user sent (text, data, custom type, sender).
namespace SendBird
{
	public class UserMessage : BaseMessage
	{
		internal UserMessage(long messageId, string channelUrl, User sender, string message, string data, string customType)
			: base(messageId, channelUrl)
		{
			Sender = sender;
			Message = message;
			Data = data;
			CustomType = customType;
		}

		public User Sender { get; private set; }
		public string Message { get; private set; }
		public string Data { get; private set; }
		public string CustomType { get; private set; }
	}
}
