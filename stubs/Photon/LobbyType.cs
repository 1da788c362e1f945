// Stand-in for LobbyType (Photon PUN): a default lobby lists its rooms; an SQL lobby matches rooms by a filter on C0..C9.
public enum LobbyType : byte
{
	Default = 0,
	SqlLobby = 2,
}
