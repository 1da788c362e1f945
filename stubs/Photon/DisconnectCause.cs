// Stand-in for DisconnectCause (Photon PUN): why a connection failed; the loopback server only fails a client that asks for a master server on another machine.
public enum DisconnectCause
{
	/// <summary>The server could not be reached.</summary>
	ExceptionOnConnect = 1023,
}
