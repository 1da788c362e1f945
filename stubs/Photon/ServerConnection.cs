// Stand-in for ServerConnection (Photon PUN): which of Photon's servers the client talks to.
public enum ServerConnection
{
	MasterServer,
	GameServer,
	NameServer,
}
