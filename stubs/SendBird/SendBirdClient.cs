// Stand-in for SendBird.SendBirdClient (SendBird SDK): the local chat service; connecting succeeds, and callbacks run on the Unity dispatcher (or at once without one).
using System;
using System.Collections;
using System.Collections.Generic;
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

		internal static void Dispatch(System.Action callback)
		{
			if (dispatcher != null)
				dispatchQueue.Enqueue(callback);
			else
				callback();
		}
	}
}
