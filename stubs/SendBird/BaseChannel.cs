// Stand-in for SendBird.BaseChannel (SendBird SDK): a chat channel of the local service, with the messages sent to it.
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace SendBird
{
	public abstract class BaseChannel
	{
		public delegate void SendUserMessageHandler(UserMessage message, SendBirdException e);

		static long lastMessageId;

		internal readonly List<BaseMessage> messages = new List<BaseMessage>();

		internal BaseChannel(string url, string name)
		{
			Url = url;
			Name = name;
		}

		public string Url { get; private set; }
		public string Name { get; private set; }

		public virtual bool IsGroupChannel()
		{
			return false;
		}

		public virtual bool IsOpenChannel()
		{
			return false;
		}

		public PreviousMessageListQuery CreatePreviousMessageListQuery()
		{
			return new PreviousMessageListQuery(this);
		}

		public void SendUserMessage(string message, SendUserMessageHandler handler)
		{
			SendUserMessage(message, string.Empty, string.Empty, handler);
		}

		/// <summary>
		/// Adds the message to the channel and answers the sender's callback with it. As on the service, the
		/// sender's own channel handlers are not called for its own message; no other user is connected here.
		/// </summary>
		public void SendUserMessage(string message, string data, string customType, SendUserMessageHandler handler)
		{
			if (SendBirdClient.GetConnectionState() != SendBirdClient.ConnectionState.OPEN)
			{
				SendBirdClient.Dispatch(delegate { handler(null, new SendBirdException("Connection must be made before you send message.")); });
				return;
			}

			UserMessage sent = new UserMessage(++lastMessageId, Url, SendBirdClient.CurrentUser, message, data, customType);
			messages.Add(sent);
			SendBirdClient.Keep(this, kept => kept["Messages"].AsArray().Add(new JsonObject
			{
				["Id"] = sent.messageId, ["Sender"] = sent.Sender.UserId, ["Nickname"] = sent.Sender.Nickname,
				["Message"] = message, ["Data"] = data, ["CustomType"] = customType,
			}));
			SendBirdClient.Dispatch(delegate { handler(sent, null); });
		}

		/// <summary>The messages the service's file keeps (none if it has no such channel).</summary>
		internal virtual void Read(JsonNode kept)
		{
			messages.Clear();
			if (kept == null)
				return;
			foreach (JsonNode m in kept["Messages"].AsArray())
			{
				User sender = new User((string)m["Sender"]) { Nickname = (string)m["Nickname"] };
				messages.Add(new UserMessage((long)m["Id"], Url, sender, (string)m["Message"], (string)m["Data"], (string)m["CustomType"]));
				lastMessageId = System.Math.Max(lastMessageId, (long)m["Id"]);
			}
		}

		/// <summary>The channel as the service's file keeps it, before its messages.</summary>
		internal virtual JsonObject Write()
		{
			return new JsonObject { ["Name"] = Name, ["Messages"] = new JsonArray() };
		}
	}
}
