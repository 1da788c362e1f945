// Stand-in for PhotonNetwork (Photon PUN): one client against a loopback "server" in this process (connection, lobbies, rooms, properties); answers and callbacks arrive through the frame loop.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using ExitGames.Client.Photon;
using UnityEngine;

/// <summary>
/// The loopback server keeps the rooms created in this process. Operations are answered on the next frame
/// (PhotonHandler.Update), in the order they were made, and the answer's callbacks (OnConnectedToMaster,
/// OnJoinedLobby, OnCreatedRoom, OnJoinedRoom, OnPhotonCustomRoomPropertiesChanged, ...) are called by name
/// on every MonoBehaviour of the active objects, as PUN's SendMonoMessage does. No other player exists.
/// </summary>
public static class PhotonNetwork
{
	/// <summary>Round trip to the loopback server, in milliseconds.</summary>
	const int LoopbackRoundTrip = 1;

	public static NetworkingPeer networkingPeer = new NetworkingPeer();

	public static bool autoJoinLobby = true;
	public static int sendRate = 20;
	public static int sendRateOnSerialize = 10;

	static readonly PhotonPlayer localPlayer = new PhotonPlayer(-1, string.Empty);
	static readonly List<Room> rooms = new List<Room>();
	static readonly HashSet<int> allocatedViewIds = new HashSet<int>();
	static readonly Queue<System.Action> pending = new Queue<System.Action>();
	static readonly Dictionary<string, MethodInfo> callbackCache = new Dictionary<string, MethodInfo>();
	static readonly Regex sqlCondition = new Regex(@"^\(*\s*(\w+)\s*(>=|<=|<>|!=|=|>|<)\s*(.+?)\s*\)*$");

	static Room currentRoom;
	static TypedLobby currentLobby;
	static bool inLobby;
	/// <summary>Counts connections; an answer queued for an earlier connection is dropped.</summary>
	static int session;

	#region State

	public static PhotonPlayer player
	{
		get { return localPlayer; }
	}

	public static string playerName
	{
		get { return localPlayer.NickName; }
		set { localPlayer.NickName = value; }
	}

	public static ClientState connectionStateDetailed
	{
		get { return networkingPeer.State; }
	}

	public static bool connected
	{
		get
		{
			switch (networkingPeer.State)
			{
				case ClientState.PeerCreated:
				case ClientState.ConnectingToNameServer:
				case ClientState.ConnectingToMasterserver:
					return false;
				default:
					return true;
			}
		}
	}

	public static bool insideLobby
	{
		get { return inLobby; }
	}

	public static bool inRoom
	{
		get { return currentRoom != null && networkingPeer.State == ClientState.Joined; }
	}

	public static Room room
	{
		get { return currentRoom; }
	}

	public static PhotonPlayer[] playerList
	{
		get { return currentRoom != null ? currentRoom.players.ToArray() : new PhotonPlayer[0]; }
	}

	public static PhotonPlayer masterClient
	{
		get { return currentRoom != null ? currentRoom.FindPlayer(currentRoom.masterClientId) : null; }
	}

	public static bool isMasterClient
	{
		get { return currentRoom != null && currentRoom.masterClientId == localPlayer.ID; }
	}

	/// <summary>The server's clock in seconds (the loopback server shares the engine's clock).</summary>
	public static double time
	{
		get { return Time.time; }
	}

	public static string ServerAddress
	{
		get { return connected ? networkingPeer.ServerAddress : "<not connected>"; }
	}

	public static ServerConnection Server
	{
		get { return networkingPeer.Server; }
	}

	public static int countOfRooms
	{
		get { return rooms.Count; }
	}

	public static int countOfPlayersInRooms
	{
		get
		{
			int count = 0;
			foreach (Room r in rooms)
				count += r.PlayerCount;
			return count;
		}
	}

	public static int countOfPlayersOnMaster
	{
		get { return connected && currentRoom == null ? 1 : 0; }
	}

	public static int countOfPlayers
	{
		get { return countOfPlayersInRooms + countOfPlayersOnMaster; }
	}

	public static int GetPing()
	{
		return LoopbackRoundTrip;
	}

	#endregion

	#region Connection

	public static bool ConnectUsingSettings(string gameVersion)
	{
		return Connect("loopback master server", gameVersion);
	}

	public static bool ConnectToRegion(CloudRegionCode region, string gameVersion)
	{
		return Connect("loopback master server (" + region + ")", gameVersion);
	}

	/// <summary>The loopback server is this machine's master server: an address of another machine can't be reached (OnFailedToConnectToPhoton).</summary>
	public static bool ConnectToMaster(string masterServerAddress, int port, string appID, string gameVersion)
	{
		networkingPeer.SetApp(appID, gameVersion);
		if (IsThisMachine(masterServerAddress))
			return Connect(masterServerAddress + ":" + port, gameVersion);
		if (networkingPeer.State != ClientState.PeerCreated)
			return false;

		networkingPeer.ServerAddress = masterServerAddress + ":" + port;
		networkingPeer.State = ClientState.ConnectingToMasterserver;
		EnqueueInSession(delegate
		{
			networkingPeer.State = ClientState.PeerCreated;
			SendMonoMessage("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
		});
		return true;
	}

	static bool IsThisMachine(string address)
	{
		string host = address.Contains("://") ? address.Substring(address.IndexOf("://") + 3) : address;
		host = host.Split('/', ':')[0];
		System.Net.IPAddress ip;
		if (string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase) || string.Equals(host, System.Net.Dns.GetHostName(), StringComparison.OrdinalIgnoreCase))
			return true;
		return System.Net.IPAddress.TryParse(host, out ip) && System.Net.IPAddress.IsLoopback(ip);
	}

	static bool Connect(string address, string gameVersion)
	{
		if (networkingPeer.State != ClientState.PeerCreated)
		{
			Debug.LogWarning("Connect failed. Can only connect while disconnected. Current state: " + networkingPeer.State);
			return false;
		}

		networkingPeer.ServerAddress = address;
		networkingPeer.Server = ServerConnection.MasterServer;
		networkingPeer.State = ClientState.ConnectingToMasterserver;
		EnqueueInSession(delegate { SendMonoMessage("OnConnectedToPhoton"); });
		EnqueueInSession(ArriveOnMaster);
		return true;
	}

	/// <summary>The master server has accepted the client (after connecting, or after leaving a room).</summary>
	static void ArriveOnMaster()
	{
		if (networkingPeer.State != ClientState.ConnectingToMasterserver)
			return;

		networkingPeer.State = ClientState.ConnectedToMaster;
		networkingPeer.Server = ServerConnection.MasterServer;
		if (autoJoinLobby)
			EnterLobby(currentLobby);
		else
			SendMonoMessage("OnConnectedToMaster");
	}

	/// <summary>Ends the connection at once (leaving any room); OnDisconnectedFromPhoton follows on the next frame.</summary>
	public static void Disconnect()
	{
		if (networkingPeer.State == ClientState.PeerCreated)
			return;

		session++;
		LeaveCurrentRoom();
		inLobby = false;
		networkingPeer.State = ClientState.PeerCreated;
		Enqueue(delegate { SendMonoMessage("OnDisconnectedFromPhoton"); });
	}

	/// <summary>The client quits: its connection, room and queued answers are gone, and the server, with no client left, has no rooms.</summary>
	internal static void Shutdown()
	{
		session++;
		pending.Clear();
		rooms.Clear();
		currentRoom = null;
		currentLobby = null;
		inLobby = false;
		allocatedViewIds.Clear();
		localPlayer.ID = -1;
		localPlayer.NickName = string.Empty;
		localPlayer.TagObject = null;
		localPlayer.CustomProperties.Clear();
		networkingPeer = new NetworkingPeer();
		autoJoinLobby = true;
		sendRate = 20;
		sendRateOnSerialize = 10;
	}

	#endregion

	#region Lobby

	public static bool JoinLobby(TypedLobby typedLobby)
	{
		if (!IsOnMaster())
		{
			Debug.LogWarning("JoinLobby() failed. Can only join a lobby when connected to the master server and outside a room.");
			return false;
		}

		EnqueueInSession(delegate { EnterLobby(typedLobby); });
		return true;
	}

	static void EnterLobby(TypedLobby typedLobby)
	{
		currentLobby = typedLobby ?? DefaultLobby();
		inLobby = true;
		networkingPeer.State = ClientState.JoinedLobby;
		SendMonoMessage("OnJoinedLobby");
		// only a default lobby sends its room list
		if (currentLobby.Type == LobbyType.Default)
			SendMonoMessage("OnReceivedRoomListUpdate");
	}

	public static bool LeaveLobby()
	{
		if (!inLobby)
			return false;

		EnqueueInSession(delegate
		{
			if (!inLobby)
				return;
			inLobby = false;
			networkingPeer.State = ClientState.ConnectedToMaster;
			SendMonoMessage("OnLeftLobby");
		});
		return true;
	}

	/// <summary>The rooms a default lobby lists (an SQL lobby lists none).</summary>
	public static RoomInfo[] GetRoomList()
	{
		List<RoomInfo> list = new List<RoomInfo>();
		if (inLobby && currentLobby.Type == LobbyType.Default)
		{
			foreach (Room r in rooms)
				if (r.IsVisible && r.lobby.IsSame(currentLobby))
					list.Add(new RoomInfo(r));
		}
		return list.ToArray();
	}

	static TypedLobby DefaultLobby()
	{
		return new TypedLobby(string.Empty, LobbyType.Default);
	}

	#endregion

	#region Rooms

	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		if (!IsOnMaster())
		{
			Debug.LogError("CreateRoom failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnJoinedLobby or OnConnectedToMaster.");
			return false;
		}

		TypedLobby lobby = typedLobby ?? (inLobby ? currentLobby : DefaultLobby());
		RoomOptions options = roomOptions ?? new RoomOptions();
		networkingPeer.State = ClientState.Joining;
		EnqueueInSession(delegate
		{
			// the server names a room created without a name
			string name = string.IsNullOrEmpty(roomName) ? Guid.NewGuid().ToString() : roomName;
			if (FindRoom(name) != null)
			{
				ReturnToMaster();
				SendMonoMessage("OnPhotonCreateRoomFailed", (short)32766, "A game with the specified id already exist.");
				return;
			}

			Room created = new Room(name, options, lobby);
			rooms.Add(created);
			EnterRoom(created);
			SendMonoMessage("OnCreatedRoom");
			SendMonoMessage("OnJoinedRoom");
		});
		return true;
	}

	public static bool JoinRoom(string roomName)
	{
		if (!IsOnMaster())
		{
			Debug.LogError("JoinRoom failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnJoinedLobby or OnConnectedToMaster.");
			return false;
		}
		if (string.IsNullOrEmpty(roomName))
		{
			Debug.LogError("JoinRoom failed. A roomname is required.");
			return false;
		}

		networkingPeer.State = ClientState.Joining;
		EnqueueInSession(delegate
		{
			Room target = FindRoom(roomName);
			if (target == null)
				FailJoin("OnPhotonJoinRoomFailed", 32758, "Game does not exist");
			else if (!target.IsOpen)
				FailJoin("OnPhotonJoinRoomFailed", 32764, "Game closed");
			else if (target.IsFull)
				FailJoin("OnPhotonJoinRoomFailed", 32765, "Game full");
			else
			{
				EnterRoom(target);
				SendMonoMessage("OnJoinedRoom");
			}
		});
		return true;
	}

	public static bool JoinRandomRoom()
	{
		return JoinRandomRoom(null, 0, MatchmakingMode.FillRoom, null, null, null);
	}

	/// <summary>
	/// Joins an open, visible, not full room of the lobby whose properties match; in an SQL lobby the filter
	/// ("C1 = 0 AND C0 >= 10 ...") is evaluated on the properties the room lists for the lobby. FillRoom picks
	/// the fullest match. Without a match: OnPhotonRandomJoinFailed.
	/// </summary>
	public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers, MatchmakingMode matchingType, TypedLobby typedLobby, string sqlLobbyFilter, string[] expectedUsers = null)
	{
		if (!IsOnMaster())
		{
			Debug.LogError("JoinRandomRoom failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnJoinedLobby or OnConnectedToMaster.");
			return false;
		}

		TypedLobby lobby = typedLobby ?? (inLobby ? currentLobby : DefaultLobby());
		networkingPeer.State = ClientState.Joining;
		EnqueueInSession(delegate
		{
			Room best = null;
			foreach (Room r in rooms)
			{
				if (!r.lobby.IsSame(lobby) || !r.IsOpen || !r.IsVisible || r.IsFull)
					continue;
				if (expectedMaxPlayers > 0 && r.MaxPlayers != expectedMaxPlayers)
					continue;
				if (!HoldsValues(r.CustomProperties, expectedCustomRoomProperties))
					continue;
				if (lobby.Type == LobbyType.SqlLobby && !string.IsNullOrEmpty(sqlLobbyFilter) && !MatchesSqlFilter(r, sqlLobbyFilter))
					continue;
				if (best == null || r.PlayerCount > best.PlayerCount)
					best = r;
			}

			if (best == null)
				FailJoin("OnPhotonRandomJoinFailed", 32760, "No match found");
			else
			{
				EnterRoom(best);
				SendMonoMessage("OnJoinedRoom");
			}
		});
		return true;
	}

	public static bool LeaveRoom()
	{
		if (currentRoom == null)
		{
			Debug.LogWarning("PhotonNetwork.LeaveRoom() called, while not in a room.");
			return false;
		}

		EnqueueInSession(delegate
		{
			if (currentRoom == null)
				return;
			LeaveCurrentRoom();
			SendMonoMessage("OnLeftRoom");
			// back to the master server (OnConnectedToMaster, or OnJoinedLobby with autoJoinLobby)
			networkingPeer.State = ClientState.ConnectingToMasterserver;
			EnqueueInSession(ArriveOnMaster);
		});
		return true;
	}

	/// <summary>The master client removes another player from the room; everyone left is told through OnPhotonPlayerDisconnected.</summary>
	public static bool CloseConnection(PhotonPlayer kickPlayer)
	{
		if (!isMasterClient)
		{
			Debug.LogError("CloseConnection: Only the masterclient can kick another player.");
			return false;
		}
		if (kickPlayer == null || kickPlayer == localPlayer || !currentRoom.players.Contains(kickPlayer))
			return false;

		Room r = currentRoom;
		EnqueueInSession(delegate
		{
			if (!r.players.Contains(kickPlayer))
				return;
			r.RemovePlayer(kickPlayer);
			if (currentRoom == r)
				SendMonoMessage("OnPhotonPlayerDisconnected", kickPlayer);
		});
		return true;
	}

	public static void DestroyPlayerObjects(PhotonPlayer targetPlayer)
	{
		if (targetPlayer == null)
		{
			Debug.LogError("DestroyPlayerObjects() failed, cause parameter 'targetPlayer' was null.");
			return;
		}
		DestroyPlayerObjects(targetPlayer.ID);
	}

	public static void DestroyPlayerObjects(int targetPlayerId)
	{
		if (!isMasterClient && targetPlayerId != localPlayer.ID)
			Debug.LogError("DestroyPlayerObjects() failed, cause players can only destroy their own GameObjects. A Master Client can destroy anyone's.");
		// A player's objects are those made with PhotonNetwork.Instantiate; the scripts spawn through their own
		// spawners and never call it, so no player has any to destroy.
	}

	static bool IsOnMaster()
	{
		return currentRoom == null && (networkingPeer.State == ClientState.ConnectedToMaster || networkingPeer.State == ClientState.JoinedLobby);
	}

	static Room FindRoom(string name)
	{
		foreach (Room r in rooms)
			if (r.Name == name)
				return r;
		return null;
	}

	static void EnterRoom(Room target)
	{
		target.AddPlayer(localPlayer);
		currentRoom = target;
		inLobby = false;
		networkingPeer.State = ClientState.Joined;
		networkingPeer.Server = ServerConnection.GameServer;
	}

	static void FailJoin(string callback, short code, string message)
	{
		ReturnToMaster();
		SendMonoMessage(callback, code, message);
	}

	static void ReturnToMaster()
	{
		networkingPeer.State = inLobby ? ClientState.JoinedLobby : ClientState.ConnectedToMaster;
	}

	/// <summary>Takes the local player out of its room; the server closes a room when its last player leaves.</summary>
	static void LeaveCurrentRoom()
	{
		if (currentRoom == null)
			return;
		currentRoom.RemovePlayer(localPlayer);
		if (currentRoom.PlayerCount == 0)
			rooms.Remove(currentRoom);
		currentRoom = null;
		localPlayer.ID = -1;
		networkingPeer.Server = ServerConnection.MasterServer;
	}

	internal static PhotonPlayer FindPlayer(int actorId)
	{
		return currentRoom != null ? currentRoom.FindPlayer(actorId) : null;
	}

	static bool MatchesSqlFilter(Room r, string filter)
	{
		foreach (string alternative in Regex.Split(filter, @"\s+OR\s+", RegexOptions.IgnoreCase))
		{
			bool all = true;
			foreach (string condition in Regex.Split(alternative.Trim(), @"\s+AND\s+", RegexOptions.IgnoreCase))
			{
				if (!MatchesSqlCondition(r, condition.Trim()))
				{
					all = false;
					break;
				}
			}
			if (all)
				return true;
		}
		return false;
	}

	static bool MatchesSqlCondition(Room r, string condition)
	{
		Match match = sqlCondition.Match(condition);
		if (!match.Success)
			return false;
		object value = r.LobbyProperty(match.Groups[1].Value);
		if (value == null)
			return false;

		string literal = match.Groups[3].Value;
		int comparison;
		if (literal.StartsWith("'"))
			comparison = string.CompareOrdinal(value.ToString(), literal.Trim('\''));
		else
		{
			double number, current;
			if (!double.TryParse(literal, NumberStyles.Float, CultureInfo.InvariantCulture, out number) ||
				!double.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out current))
				return false;
			comparison = current.CompareTo(number);
		}

		switch (match.Groups[2].Value)
		{
			case "=": return comparison == 0;
			case "<>":
			case "!=": return comparison != 0;
			case ">": return comparison > 0;
			case "<": return comparison < 0;
			case ">=": return comparison >= 0;
			default: return comparison <= 0;
		}
	}

	#endregion

	#region Properties

	internal static void MergeProperties(Hashtable target, Hashtable changes)
	{
		foreach (KeyValuePair<object, object> change in changes)
		{
			if (change.Value == null)
				target.Remove(change.Key);
			else
				target[change.Key] = change.Value;
		}
	}

	internal static Hashtable CopyProperties(Hashtable source)
	{
		Hashtable copy = new Hashtable();
		foreach (KeyValuePair<object, object> entry in source)
			copy[entry.Key] = entry.Value;
		return copy;
	}

	/// <summary>Whether every expected key holds that value now (a missing key holds null); byte arrays compare by content.</summary>
	internal static bool HoldsValues(Hashtable current, Hashtable expectedValues)
	{
		if (expectedValues == null)
			return true;
		foreach (KeyValuePair<object, object> expected in expectedValues)
		{
			if (!SameValue(current[expected.Key], expected.Value))
				return false;
		}
		return true;
	}

	static bool SameValue(object a, object b)
	{
		if (a == null || b == null)
			return a == b;
		Array arrayA = a as Array;
		Array arrayB = b as Array;
		if (arrayA != null && arrayB != null)
		{
			if (arrayA.Length != arrayB.Length || a.GetType() != b.GetType())
				return false;
			for (int i = 0; i < arrayA.Length; i++)
				if (!SameValue(arrayA.GetValue(i), arrayB.GetValue(i)))
					return false;
			return true;
		}
		return a.Equals(b);
	}

	#endregion

	#region Views and RPCs

	public static int AllocateViewID()
	{
		return AllocateViewID(localPlayer.ID > 0 ? localPlayer.ID : 0);
	}

	/// <summary>A view id for a scene object's view (owner 0).</summary>
	internal static int AllocateSceneViewID()
	{
		return AllocateViewID(0);
	}

	static int AllocateViewID(int ownerId)
	{
		for (int subId = 1; subId < 1000; subId++)
		{
			int id = ownerId * 1000 + subId;
			if (allocatedViewIds.Add(id))
				return id;
		}
		throw new Exception("AllocateViewID() failed. User " + ownerId + " is out of subIds, as all viewIDs are used.");
	}

	internal static bool CanSendRpc(string methodName)
	{
		if (!connected)
		{
			Debug.LogError("Cannot send RPC \"" + methodName + "\" when not connected. PhotonNetwork.connectionStateDetailed: " + networkingPeer.State);
			return false;
		}
		if (currentRoom == null)
		{
			Debug.LogWarning("RPCs can only be sent in rooms. Call of \"" + methodName + "\" is not executed.");
			return false;
		}
		return true;
	}

	#endregion

	#region Delivery

	internal static void Enqueue(System.Action answer)
	{
		// the handler delivers the queue from its Update
		_ = PhotonHandler.SP;
		pending.Enqueue(answer);
	}

	static void EnqueueInSession(System.Action answer)
	{
		int queuedIn = session;
		Enqueue(delegate
		{
			if (queuedIn == session)
				answer();
		});
	}

	/// <summary>Tells everyone in the room; this client hears it if it is still in that room when the event arrives.</summary>
	internal static void SendToRoom(Room r, string methodName, params object[] parameters)
	{
		EnqueueInSession(delegate
		{
			if (currentRoom == r)
				SendMonoMessage(methodName, parameters);
		});
	}

	/// <summary>Delivers what was queued before this frame; answers queued meanwhile wait for the next frame.</summary>
	internal static void DispatchPending()
	{
		for (int count = pending.Count; count > 0 && pending.Count > 0; count--)
			pending.Dequeue()();
	}

	/// <summary>
	/// Calls the method of that name on every MonoBehaviour of the active objects, as PUN does: with no argument,
	/// the one parameter, or (for several) the parameters as one object[].
	/// </summary>
	static void SendMonoMessage(string methodName, params object[] parameters)
	{
		object argument = parameters.Length == 0 ? null : (parameters.Length == 1 ? parameters[0] : parameters);
		foreach (MonoBehaviour target in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
		{
			if (target == null)
				continue;
			MethodInfo method = FindCallback(target.GetType(), methodName);
			if (method == null)
				continue;

			object[] args = null;
			if (method.GetParameters().Length == 1)
			{
				Type type = method.GetParameters()[0].ParameterType;
				if (argument == null ? type.IsValueType : !type.IsInstanceOfType(argument))
					continue;
				args = new object[] { argument };
			}

			try
			{
				method.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
		}
	}

	static MethodInfo FindCallback(Type type, string methodName)
	{
		string key = type.FullName + "." + methodName;
		MethodInfo found;
		if (callbackCache.TryGetValue(key, out found))
			return found;

		const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
		{
			foreach (MethodInfo method in t.GetMethods(flags))
			{
				if (method.Name == methodName && method.GetParameters().Length <= 1)
				{
					found = method;
					break;
				}
			}
		}
		callbackCache[key] = found;
		return found;
	}

	#endregion
}
