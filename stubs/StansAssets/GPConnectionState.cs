// Stand-in for GPConnectionState (Stan's Assets Android Native): whether Google Play is signed in.
public enum GPConnectionState
{
	STATE_DISCONNECTED,
	STATE_CONNECTED,
}
