// Stand-in for SendBird.SendBirdClient (SendBird SDK): the local chat service; connecting succeeds, callbacks run on the Unity dispatcher (or at once without one), and the channels are kept in ChannelsFile.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;

namespace SendBird
{
	public class SendBirdClient
	{
		public enum ConnectionState
		{
			OPEN,
			CLOSED,
		}

		public delegate void ConnectHandler(User user, SendBirdException e);
		public delegate void UserInfoUpdateHandler(SendBirdException e);
		public delegate void DisconnectHandler();

		public class ChannelHandler
		{
			public delegate void OnMessageReceivedDelegate(BaseChannel channel, BaseMessage message);
			public delegate void OnUserLeftDelegate(GroupChannel channel, User user);

			public OnMessageReceivedDelegate OnMessageReceived;
			public OnUserLeftDelegate OnUserLeft;
		}

		public class ConnectionHandler
		{
			public delegate void OnReconnectStartedDelegate();
			public delegate void OnReconnectSucceededDelegate();

			public OnReconnectStartedDelegate OnReconnectStarted;
			public OnReconnectSucceededDelegate OnReconnectSucceeded;
		}

		static string appId;
		static ConnectionState state = ConnectionState.CLOSED;
		static User currentUser;
		static readonly Dictionary<string, ChannelHandler> channelHandlers = new Dictionary<string, ChannelHandler>();
		static readonly Dictionary<string, ConnectionHandler> connectionHandlers = new Dictionary<string, ConnectionHandler>();
		static GameObject dispatcher;
		static readonly Queue<System.Action> dispatchQueue = new Queue<System.Action>();

		public static event Action<string> Log;

		/// <summary>
		/// The file the service keeps its channels in, by URL: each one's name, messages and, for a group channel, its
		/// members (the game server puts a guild's members in its channel there), so that another run or device sees
		/// them. The host sets it; null keeps them in this run's memory.
		/// </summary>
		public static string ChannelsFile;

		public static User CurrentUser
		{
			get { return currentUser; }
		}

		public static void Init(string applicationId)
		{
			appId = applicationId;
		}

		public static void Connect(string userId, ConnectHandler handler)
		{
			if (string.IsNullOrEmpty(appId))
			{
				Dispatch(delegate { handler(null, new SendBirdException("App ID must be set. Call SendBirdClient.Init first.")); });
				return;
			}

			Dispatch(delegate
			{
				state = ConnectionState.OPEN;
				currentUser = new User(userId);
				if (Log != null)
					Log("Connected as " + userId);
				handler(currentUser, null);
			});
		}

		public static void UpdateCurrentUserInfo(string nickname, string profileUrl, UserInfoUpdateHandler handler)
		{
			if (currentUser == null)
			{
				Dispatch(delegate { handler(new SendBirdException("Connection must be made before you update user information.")); });
				return;
			}
			currentUser.Nickname = nickname;
			Dispatch(delegate { handler(null); });
		}

		public static void AddChannelHandler(string identifier, ChannelHandler handler)
		{
			channelHandlers[identifier] = handler;
		}

		public static void AddConnectionHandler(string identifier, ConnectionHandler handler)
		{
			connectionHandlers[identifier] = handler;
		}

		public static ConnectionState GetConnectionState()
		{
			return state;
		}

		public static void Disconnect(DisconnectHandler handler)
		{
			state = ConnectionState.CLOSED;
			currentUser = null;
			Dispatch(delegate { handler(); });
		}

		/// <summary>Callbacks run on this object's coroutine (StartUnityDispatcher), on the main thread.</summary>
		public static void SetupUnityDispatcher(GameObject obj)
		{
			dispatcher = obj;
		}

		public static IEnumerator StartUnityDispatcher
		{
			get { return RunDispatcher(); }
		}

		static IEnumerator RunDispatcher()
		{
			while (true)
			{
				for (int count = dispatchQueue.Count; count > 0 && dispatchQueue.Count > 0; count--)
					dispatchQueue.Dequeue()();
				yield return null;
			}
		}

		/// <summary>The channels as the file keeps them, into the service's channels (the same objects the game holds).</summary>
		internal static void Load()
		{
			if (ChannelsFile == null)
				return;
			JsonObject kept = Kept();
			foreach (KeyValuePair<string, JsonNode> pair in kept)
			{
				if (pair.Value["Members"] != null)
					GroupChannel.Find(pair.Key, (string)pair.Value["Name"]);
				else
					OpenChannel.Find(pair.Key);
			}
			foreach (BaseChannel channel in OpenChannel.channels.Values.Concat<BaseChannel>(GroupChannel.channels.Values))
				channel.Read(kept[channel.Url]);
		}

		/// <summary>Changes what the file keeps of a channel (made as the channel is, if the file has none yet).</summary>
		internal static void Keep(BaseChannel channel, Action<JsonObject> change)
		{
			if (ChannelsFile == null)
				return;
			JsonObject kept = Kept();
			JsonObject node = kept[channel.Url] as JsonObject;
			if (node == null)
				kept[channel.Url] = node = channel.Write();
			change(node);
			File.WriteAllText(ChannelsFile, kept.ToJsonString());
		}

		static JsonObject Kept()
		{
			return File.Exists(ChannelsFile) ? JsonNode.Parse(File.ReadAllText(ChannelsFile)).AsObject() : new JsonObject();
		}

		internal static void Dispatch(System.Action callback)
		{
			if (dispatcher != null)
				dispatchQueue.Enqueue(callback);
			else
				callback();
		}
	}
}
