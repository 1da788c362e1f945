// Stand-in for RoomOptions (Photon PUN): the settings a room is created with.
using ExitGames.Client.Photon;

public class RoomOptions
{
	public byte MaxPlayers;
	public bool IsVisible = true;
	public bool IsOpen = true;
	public Hashtable CustomRoomProperties;
	public string[] CustomRoomPropertiesForLobby = new string[0];
}
