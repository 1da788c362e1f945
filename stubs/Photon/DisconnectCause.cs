// Stand-in for DisconnectCause (Photon PUN): why a connection failed; the loopback server never fails, so no cause is ever raised.
public enum DisconnectCause
{
}
