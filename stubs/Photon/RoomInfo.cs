// Stand-in for RoomInfo (Photon PUN): a room as a lobby lists it (name, players, open/visible, the properties shown in the lobby).
using ExitGames.Client.Photon;

public class RoomInfo
{
	protected string name;
	protected byte maxPlayers;
	protected bool isOpen = true;
	protected bool isVisible = true;
	protected int playerCount;
	protected Hashtable customProperties = new Hashtable();

	internal RoomInfo(string roomName)
	{
		name = roomName;
	}

	/// <summary>A lobby's copy of a room: only the properties the room lists for the lobby.</summary>
	internal RoomInfo(Room listed)
	{
		name = listed.Name;
		maxPlayers = listed.MaxPlayers;
		isOpen = listed.IsOpen;
		isVisible = listed.IsVisible;
		playerCount = listed.PlayerCount;
		foreach (string key in listed.propertiesListedInLobby)
		{
			object value = listed.CustomProperties[key];
			if (value != null)
				customProperties[key] = value;
		}
	}

	public string Name { get { return name; } }
	public int PlayerCount { get { return playerCount; } }
	public byte MaxPlayers { get { return maxPlayers; } }
	public bool IsOpen { get { return isOpen; } }
	public bool IsVisible { get { return isVisible; } }
	public Hashtable CustomProperties { get { return customProperties; } }
}
