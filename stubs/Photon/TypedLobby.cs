// Stand-in for TypedLobby (Photon PUN): a lobby by name and type; rooms belong to the lobby they were created in.
public class TypedLobby
{
	public string Name;
	public LobbyType Type;

	public TypedLobby(string name, LobbyType type)
	{
		Name = name ?? string.Empty;
		Type = type;
	}

	internal bool IsSame(TypedLobby other)
	{
		return other != null && other.Name == Name && other.Type == Type;
	}
}
