// Stand-in for PhotonPlayer (Photon PUN): a player of the room; this process has only the local one (PhotonNetwork.player).
using ExitGames.Client.Photon;

public class PhotonPlayer
{
	readonly Hashtable customProperties = new Hashtable();

	public object TagObject;

	internal PhotonPlayer(int actorId, string nickName)
	{
		ID = actorId;
		NickName = nickName;
	}

	/// <summary>The actor number in the current room, -1 outside a room.</summary>
	public int ID { get; internal set; }

	public string NickName { get; set; }

	public bool IsMasterClient
	{
		get { return PhotonNetwork.masterClient == this; }
	}

	public Hashtable CustomProperties
	{
		get { return customProperties; }
	}

	/// <summary>Merges the properties (a null value removes the key); in a room everyone is told through OnPhotonPlayerPropertiesChanged.</summary>
	public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null)
	{
		if (propertiesToSet == null || !PhotonNetwork.HoldsValues(customProperties, expectedValues))
			return;

		PhotonNetwork.MergeProperties(customProperties, propertiesToSet);
		Room room = PhotonNetwork.room;
		if (room != null && room.players.Contains(this))
			PhotonNetwork.SendToRoom(room, "OnPhotonPlayerPropertiesChanged", this, PhotonNetwork.CopyProperties(propertiesToSet));
	}

	public override string ToString()
	{
		return string.Format("#{0:00} '{1}'{2}", ID, NickName, IsMasterClient ? "(master)" : string.Empty);
	}
}
