// Stand-in for Room (Photon PUN): a room on the loopback server; the one this client is in is PhotonNetwork.room.
using System.Collections.Generic;
using ExitGames.Client.Photon;

public class Room : RoomInfo
{
	internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
	internal readonly TypedLobby lobby;
	internal readonly string[] propertiesListedInLobby;
	internal int masterClientId;
	int lastActorId;

	internal Room(string roomName, RoomOptions options, TypedLobby lobby) : base(roomName)
	{
		this.lobby = lobby;
		maxPlayers = options.MaxPlayers;
		isOpen = options.IsOpen;
		isVisible = options.IsVisible;
		propertiesListedInLobby = options.CustomRoomPropertiesForLobby ?? new string[0];
		if (options.CustomRoomProperties != null)
			PhotonNetwork.MergeProperties(customProperties, options.CustomRoomProperties);
	}

	public new bool IsOpen
	{
		get { return isOpen; }
		set { isOpen = value; }
	}

	public new bool IsVisible
	{
		get { return isVisible; }
		set { isVisible = value; }
	}

	/// <summary>
	/// Merges the properties into the room's (a null value removes the key). With expected values the server
	/// only sets them if every expected key holds that value now (compare-and-swap); otherwise nothing changes.
	/// Everyone in the room is told through OnPhotonCustomRoomPropertiesChanged.
	/// </summary>
	public bool SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null)
	{
		if (propertiesToSet == null || PhotonNetwork.room != this)
			return false;
		if (!PhotonNetwork.HoldsValues(customProperties, expectedValues))
			return false;

		PhotonNetwork.MergeProperties(customProperties, propertiesToSet);
		PhotonNetwork.SendToRoom(this, "OnPhotonCustomRoomPropertiesChanged", PhotonNetwork.CopyProperties(propertiesToSet));
		return true;
	}

	internal bool IsFull
	{
		get { return maxPlayers > 0 && players.Count >= maxPlayers; }
	}

	/// <summary>The value of a property the room lists for its lobby (what a lobby filter can see), else null.</summary>
	internal object LobbyProperty(string key)
	{
		return System.Array.IndexOf(propertiesListedInLobby, key) >= 0 ? customProperties[key] : null;
	}

	internal void AddPlayer(PhotonPlayer player)
	{
		player.ID = ++lastActorId;
		players.Add(player);
		playerCount = players.Count;
		if (masterClientId == 0)
			masterClientId = player.ID;
	}

	internal void RemovePlayer(PhotonPlayer player)
	{
		players.Remove(player);
		playerCount = players.Count;
		if (masterClientId == player.ID)
		{
			// the player with the lowest actor number becomes master
			masterClientId = 0;
			foreach (PhotonPlayer other in players)
				if (masterClientId == 0 || other.ID < masterClientId)
					masterClientId = other.ID;
		}
	}

	internal PhotonPlayer FindPlayer(int actorId)
	{
		foreach (PhotonPlayer player in players)
			if (player.ID == actorId)
				return player;
		return null;
	}
}
