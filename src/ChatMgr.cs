/*
 * Runs the game's SendBird chat. ChatMgr keeps static ChatChannel wrappers keyed by channel URL,
 * plus the current URL for each ChannelType. ChatChannel holds one channel's short message history
 * and passes new messages to ChatUI. Init must run before Connect. Connect signs in, sets the
 * nickname, registers the message and reconnect handlers, then joins a public open channel and,
 * for guild players, the first group channel. Incoming messages go through GetChatChannel to the
 * matching wrapper, while admin and system messages are copied into every tracked wrapper.
 */
using BMNet;
using SendBird;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ire
{
	/// <summary>
	/// Client-side message built from a JSON string whose message_type is SYSTEM; the text is also
	/// kept in its own field and read back through Message.
	/// </summary>
	public class SystemMessage : BaseMessage
	{
		string message = string.Empty;

		public SystemMessage(string text) : base(SendBird.SBJson.JsonElement.Parse("{'message_type': \"SYSTEM\", 'message': \"" + text + "\"}")) { message = text; }
		public string Message => message;
	}

	public class ChatChannel
	{
		BaseChannel channel;
		/// <summary>
		/// Local history for this channel; OnMessageReceived trims it so it never holds more than
		/// 51 entries.
		/// </summary>
		List<BaseMessage> msgs = new List<BaseMessage>();

		public ChatChannel()
		{

		}

		/// <summary>
		/// Needs Create or Reset to have bound a channel first.
		/// </summary>
		public string ChannelName => channel.Name;
		public List<BaseMessage> Msgs => msgs;

		/// <summary>
		/// Clears the history before binding, so a new wrapper starts empty; with query_lastmsg it
		/// then loads the last 20 messages asynchronously.
		/// </summary>
		public void Create(BaseChannel channel, bool query_lastmsg)
		{
			msgs.Clear();
			Reset(channel);
			if (query_lastmsg)
				QueryLastMessage(20);
		}

		/// <summary>
		/// Only swaps the SDK channel object and keeps the history; ChatMgr uses this when a
		/// wrapper for the URL already exists.
		/// </summary>
		public void Reset(BaseChannel channel)
		{
			this.channel = channel;
		}

		public void Leave()
		{
			// The SDK call depends on the channel kind: group channels are left, open channels are
			// exited.
			if (channel.IsGroupChannel())
			{
				GroupChannel _channel = channel as GroupChannel;
				_channel.Leave(delegate (SendBirdException e)
				{
					if (e != null)
						return;
				});
			}
			else if (channel.IsOpenChannel())
			{
				OpenChannel _channel = channel as OpenChannel;
				_channel.Exit(delegate (SendBirdException e)
				{
					if (e != null)
						return;
				});
			}
		}

		/// <summary>
		/// Loads one page of up to num_lastmsg earlier messages and stores only the UserMessage
		/// entries. They are added with immediate false, so the UI is not fed one by one;
		/// ChatUI.OnQueryLastMessage is called once after the batch. Nothing is stored on error.
		/// </summary>
		public void QueryLastMessage(int num_lastmsg)
		{
			PreviousMessageListQuery prevMessageListQuery = channel.CreatePreviousMessageListQuery();
			prevMessageListQuery.Load(num_lastmsg, false, delegate (List<BaseMessage> messages, SendBirdException e)
			{
				if (e != null)
					return;
				foreach (BaseMessage msg in messages)
				{
					var user_msg = msg as UserMessage;
					if (user_msg != null)
						OnMessageReceived(user_msg, false);
				}
				var chat_ui = ChatUI.Instance;
				if (chat_ui != null)
					chat_ui.OnQueryLastMessage();
			});
		}

		public void SendMessage(string message)
		{
			// The message reaches the history and the UI only after the server callback succeeds;
			// on error nothing is added.
			channel.SendUserMessage(message, delegate(UserMessage userMessage, SendBirdException e) {
				if (e != null)
					return;
				OnMessageReceived(userMessage, true);
			});
		}

		public void SendCustomMessage(string custom_type, string message, string data)
		{
			// Same flow as SendMessage, but also sends data and custom_type with the text.
			channel.SendUserMessage(message, data, custom_type, delegate (UserMessage userMessage, SendBirdException e) {
				if (e != null)
					return;
				OnMessageReceived(userMessage, true);
			});
		}

		/// <summary>
		/// immediate decides only whether ChatUI gets the message now; the message is always
		/// appended to msgs.
		/// </summary>
		public void OnMessageReceived(BaseMessage msg, bool immediate = true)
		{
			// Example: with 51 entries the oldest is dropped and the new one added, leaving 51;
			// with 50, nothing is dropped and the count becomes 51.
			if (msgs.Count > 50)
				msgs.RemoveAt(0);

			if (immediate)
			{
				var chat_ui = ChatUI.Instance;
				if (chat_ui != null)
					chat_ui.AddMsg(msg);
			}
			msgs.Add(msg);
		}
	}

	public class ChatMgr
	{
		/// <summary>
		/// Loaded from user save data in Connect and written back by OnTipCheckChanged;
		/// AddTipMessage shows tips only while it is true.
		/// </summary>
		static bool tipCheck = true;
		static Dictionary<string, ChatChannel> chatChannels = new Dictionary<string, ChatChannel>();
		/// <summary>
		/// Indexed by (int)ChannelType, so its two slots are Public and Guild; a null or empty slot
		/// means no channel of that type is entered.
		/// </summary>
		static string[] channelsURL = new string[2];

		public static bool TipCheck => tipCheck;
		public enum ChannelType { Public, Guild }

		/// <summary>
		/// Must run before Connect. The empty log handler discards SDK log output.
		/// </summary>
		public static void Init()
		{
			string APP_ID = "YOUR_SENDBIRD_APP_ID";
			SendBirdClient.Init(APP_ID);

			SendBirdClient.Log += (string message) => { };
		}

		public static void Connect(string uid, string nick_name)
		{
			// When no stored value exists, the default true is saved at once so later loads find
			// it.
			if (!SaveDataMgr.LoadUserData("?tag=VISIBLETIP", out tipCheck))
			{
				tipCheck = true;
				SaveDataMgr.WriteUserData("?tag=VISIBLETIP", tipCheck);
				SaveDataMgr.SaveUserData();
			}

			// Each step runs only if the previous callback reported no error; any failure silently
			// stops the chain.
			SendBirdClient.Connect(uid, delegate(User user, SendBirdException e) {
				if (e != null)
					return;
				SendBirdClient.UpdateCurrentUserInfo(nick_name, null, delegate(SendBirdException e1) {
					if (e1 != null)
						return;
					SendBirdClient.ChannelHandler channel_handler = new SendBirdClient.ChannelHandler();
					channel_handler.OnMessageReceived = new SendBirdClient.ChannelHandler.OnMessageReceivedDelegate(OnMessageReceived);
					channel_handler.OnUserLeft = new SendBirdClient.ChannelHandler.OnUserLeftDelegate(OnUserLeft);
					SendBirdClient.AddChannelHandler("default", channel_handler);
					SendBirdClient.ConnectionHandler connection_handler = new SendBirdClient.ConnectionHandler();
					connection_handler.OnReconnectSucceeded = new SendBirdClient.ConnectionHandler.OnReconnectSucceededDelegate(OnReconnectSucceeded);
					connection_handler.OnReconnectStarted = new SendBirdClient.ConnectionHandler.OnReconnectStartedDelegate(OnReconnectStarted);
					SendBirdClient.AddConnectionHandler("default", connection_handler);
										
					string lang;
					// With a stored language, the public channel is picked from open channels
					// whose names start with it; otherwise the fixed URL KR_1 is used.
					if (SaveDataMgr.LoadApplicationData("?tag=LANGUAGE", out lang))
						QueryChannelList(lang, EnterBestOpenChannel);
					else
						EnterOpenChannel("KR_1", true);
					// The guild join runs alongside the public join, and the two async calls may
					// finish in either order.
					if (Player.Instance.IsGuild)
						EnterGroupChannel(ChannelType.Guild, true);
				});
			});
		}

		/// <summary>
		/// Admin messages go to every wrapper through AddSystemMessage; other messages for a URL
		/// with no wrapper are dropped.
		/// </summary>
		static void OnMessageReceived(BaseChannel channel, BaseMessage message)
		{
			if (message is AdminMessage)
			{
				AddSystemMessage(message, true);
			}
			else
			{
				ChatChannel chat_channel = GetChatChannel(channel.Url);
				if (chat_channel != null)
					chat_channel.OnMessageReceived(message, true);
			}
		}

		static void OnUserLeft(GroupChannel channel, User user)
		{
			// Reacts only when the user who left is the current user: it clears the guild name and
			// emblem, and refreshes camp data if the camp scene is showing.
			if (SendBirdClient.CurrentUser.UserId == user.UserId)
			{
				Player.Instance.Guild = string.Empty;
				Player.Instance.Emblem = 0;
				if (SceneMgr.Instance.CurScene.scene == SCENE_ID.Scene_Camp)
					CampMgr.Instance.SetPlayerData();
			}
		}

		static void OnReconnectStarted()
		{
			if (GameCore.IsInitialized == false)
				return;

			var chat_ui = ChatUI.Instance;
			if (chat_ui != null)
				chat_ui.ConnectionState();

		}

		/// <summary>
		/// Re-enters the stored public URL only when IsConnected reports a non-open state; the
		/// guild channel is not re-entered here.
		/// </summary>
		static void OnReconnectSucceeded()
		{
			if (GameCore.IsInitialized == false)
				return;

			if (IsConnected() == false)
			{
				var public_url = channelsURL[(int)ChannelType.Public];
				if (!string.IsNullOrEmpty(public_url))
					EnterOpenChannel(public_url);
				var chat_ui = ChatUI.Instance;
				if (chat_ui != null)
					chat_ui.ConnectionState();
			}
		}

		/// <summary>
		/// Reads only the first page returned by Next. Names starting with TEST are skipped before
		/// the prefix test. Example: with starts_with "EN", a channel named "EN_1" is kept, while
		/// "TEST_EN" and "KR_1" are dropped.
		/// </summary>
		public static void QueryChannelList(string starts_with, Action<List<OpenChannel>> on_result)
		{
			OpenChannelListQuery channelListQuery = OpenChannel.CreateOpenChannelListQuery();
			channelListQuery.Next(delegate (List<OpenChannel> channels, SendBirdException e) {
				if (e != null)
				{
					return;
				}

				List<OpenChannel> open_channels = new List<OpenChannel>();
				foreach (var channel in channels)
				{
					if (channel.Name.StartsWith("TEST"))
						continue;
					if (channel.Name.StartsWith(starts_with))
						open_channels.Add(channel);
				}
				on_result(open_channels);
			});
		}

		static void EnterBestOpenChannel(List<OpenChannel> channels)
		{
			if (channels.Count > 0)
			{
				// Unity's integer Range excludes the upper bound, so with 3 channels the index is
				// 0, 1 or 2.
				var index = UnityEngine.Random.Range(0, channels.Count);
				EnterOpenChannel(channels[index].Url, true);
			}
			else
			{
				EnterOpenChannel("KR_1", true);
			}
		}

		/// <summary>
		/// The previous public channel is left and removed from the map before the new one is
		/// fetched. channelsURL changes only after Enter succeeds.
		/// </summary>
		public static void EnterOpenChannel(string channel_url, bool query_lastmsg = false)
		{
			var prev_channel_url = channelsURL[(int)ChannelType.Public];
			if (!string.IsNullOrEmpty(prev_channel_url))
			{
				ChatChannel chat_channel = null;
				if (chatChannels.TryGetValue(prev_channel_url, out chat_channel))
				{
					chat_channel.Leave();
					chatChannels.Remove(prev_channel_url);
				}
				prev_channel_url = null;
			}

			OpenChannel.GetChannel(
				channel_url,
				delegate(OpenChannel openChannel, SendBirdException e)
				{
					if (e != null)
						return;

					openChannel.Enter(delegate(SendBirdException e1) {
						if (e1 != null)
							return;

						channelsURL[(int)ChannelType.Public] = channel_url;

						// An existing wrapper for the URL is rebound without reloading history,
						// and query_lastmsg is ignored.
						if (!chatChannels.ContainsKey(openChannel.Url))
						{
							var chat_channel = new ChatChannel();
							chat_channel.Create(openChannel, query_lastmsg);
							chatChannels.Add(openChannel.Url, chat_channel);
						}
						else
						{
							var chat_channel = chatChannels[openChannel.Url];
							chat_channel.Reset(openChannel);
						}
						
					});
				}
				);
		}

		/// <summary>
		/// Takes the first group channel in the user's list as the channel for channel_type;
		/// IncludeEmpty lets a channel with no messages count.
		/// </summary>
		public static void EnterGroupChannel(ChannelType channel_type, bool query_lastmsg = false)
		{
			GroupChannelListQuery channelListQuery = GroupChannel.CreateMyGroupChannelListQuery();
			channelListQuery.IncludeEmpty = true;
			channelListQuery.Next(delegate(List<GroupChannel> list, SendBirdException e) {
				if (e != null)
					return;
				if (list != null && list.Count > 0)
				{
					GroupChannel new_channel = list[0];
					channelsURL[(int)channel_type] = new_channel.Url;

					if (!chatChannels.ContainsKey(new_channel.Url))
					{
						var chat_channel = new ChatChannel();
						chat_channel.Create(new_channel, query_lastmsg);
						chatChannels.Add(new_channel.Url, chat_channel);
					}
					else
					{
						var chat_channel = chatChannels[new_channel.Url];
						chat_channel.Reset(new_channel);
					}
				}
			});
		}

		public static void LeaveChannel(ChannelType channel_type)
		{
			// The public channel is never left here; EnterOpenChannel replaces it.
			if (channel_type == ChannelType.Public)
				return;
			// Looked up before the slot is cleared, because GetChatChannel(ChannelType) reads
			// channelsURL.
			ChatChannel chat_channel = GetChatChannel(channel_type);
			var channel_url = channelsURL[(int)channel_type];
			if (!string.IsNullOrEmpty(channel_url) && chatChannels.ContainsKey(channel_url))
				chatChannels.Remove(channel_url);
			channelsURL[(int)channel_type] = string.Empty;

			if (chat_channel != null)
				chat_channel.Leave();
			chat_channel = null;
			var chat_ui = ChatUI.Instance;
			if (chat_ui != null)
				chat_ui.OnLeaveGuild();
		}

		/// <summary>
		/// Returns null when no URL is recorded for the type or no wrapper is mapped to it.
		/// </summary>
		public static ChatChannel GetChatChannel(ChannelType channel_type)
		{
			if (string.IsNullOrEmpty(channelsURL[(int)channel_type]))
				return null;
			return GetChatChannel(channelsURL[(int)channel_type]);
		}

		public static ChatChannel GetChatChannel(string channel_url)
		{
			if (chatChannels.ContainsKey(channel_url))
				return chatChannels[channel_url];
			return null;
		}

		public static void AddTipMessage(string message, bool immediate)
		{
			if (TipCheck)
			{
				var msg = new SystemMessage(message);
				AddSystemMessage(msg, immediate);
			}
		}

		public static void AddSystemMessage(string message, bool immediate)
		{
			var msg = new SystemMessage(message);
			AddSystemMessage(msg, immediate);
		}

		/// <summary>
		/// Copies the message into every wrapper with immediate false, then, if immediate, shows it
		/// once in ChatUI, so the UI gets one copy rather than one per channel.
		/// </summary>
		static void AddSystemMessage(BaseMessage message, bool immediate)
		{
			var e = chatChannels.GetEnumerator();
			while (e.MoveNext())
			{
				e.Current.Value.OnMessageReceived(message, false);
			}

			if (immediate)
			{
				var chat_ui = ChatUI.Instance;
				if (chat_ui != null)
					ChatUI.Instance.AddMsg(message);
			}
		}

		public static void Disconnect()
		{
			if (IsConnected() == false)
				return;
			// Wrappers are cleared only inside the disconnect callback; channelsURL is left
			// unchanged.
			SendBirdClient.Disconnect(delegate() {
				chatChannels.Clear();
			});
		}

		/// <summary>
		/// Reports false until GameCore is initialized, whatever the SDK state is.
		/// </summary>
		public static bool IsConnected()
		{
			if (GameCore.IsInitialized == false)
				return false;
			var state = SendBirdClient.GetConnectionState();
			if (state == SendBirdClient.ConnectionState.OPEN)
				return true;
			return false;
		}

		/// <summary>
		/// Writes save data only when the value actually changes.
		/// </summary>
		public static void OnTipCheckChanged(bool check)
		{
			if (tipCheck != check)
			{
				tipCheck = check;
				SaveDataMgr.WriteUserData("?tag=VISIBLETIP", tipCheck);
				SaveDataMgr.SaveUserData();
			}
		}
	}
}
