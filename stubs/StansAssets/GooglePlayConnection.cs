// Stand-in for GooglePlayConnection (Stan's Assets Android Native): Google Play sign-in cannot be had here, so every Connect fails (not as a user cancel) and the state stays disconnected.
using System;

public class GooglePlayConnection : SA.Common.Pattern.Singleton<GooglePlayConnection>
{
	public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived;

	private static GPConnectionState state = GPConnectionState.STATE_DISCONNECTED;

	public static GPConnectionState State
	{
		get { return state; }
	}

	public void Connect()
	{
		state = GPConnectionState.STATE_DISCONNECTED;
		var result = new GooglePlayConnectionResult(GP_ConnectionResultCode.SIGN_IN_FAILED);
		if (ActionConnectionResultReceived != null)
			ActionConnectionResultReceived(result);
	}
}
