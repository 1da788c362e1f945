// Stand-in for GooglePlayConnection (Stan's Assets Android Native): Google Play sign-in; Connect signs in as the player the host's setting names (Player), and without one fails (not as a user cancel) and the state stays disconnected.
using System;

public class GooglePlayConnection : SA.Common.Pattern.Singleton<GooglePlayConnection>
{
	public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived;

	private static GPConnectionState state = GPConnectionState.STATE_DISCONNECTED;
	private static string player;

	public static GPConnectionState State
	{
		get { return state; }
	}

	/// <summary>
	/// The id of the Google Play player this device signs in as when the code connects (a setting the host gives at
	/// launch, like the server's address); null or empty: no one, sign-in fails. A new setting starts signed out.
	/// </summary>
	public static string Player
	{
		get { return player; }
		set
		{
			player = value;
			state = GPConnectionState.STATE_DISCONNECTED;
		}
	}

	public void Connect()
	{
		state = string.IsNullOrEmpty(player) ? GPConnectionState.STATE_DISCONNECTED : GPConnectionState.STATE_CONNECTED;
		var result = new GooglePlayConnectionResult(state == GPConnectionState.STATE_CONNECTED ? GP_ConnectionResultCode.SUCCESS : GP_ConnectionResultCode.SIGN_IN_FAILED);
		if (ActionConnectionResultReceived != null)
			ActionConnectionResultReceived(result);
	}
}
