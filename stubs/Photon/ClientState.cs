// Stand-in for ClientState (Photon PUN): the connection state shown as PhotonNetwork.connectionStateDetailed.
public enum ClientState
{
	/// <summary>
	/// Holds only some of PUN's states, so the numbers behind them differ from PUN's.
	/// </summary>
	PeerCreated,
	ConnectingToNameServer,
	ConnectedToNameServer,
	ConnectingToMasterserver,
	ConnectedToMaster,
	JoinedLobby,
	Joining,
	Joined,
}
