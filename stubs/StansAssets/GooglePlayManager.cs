// Stand-in for GooglePlayManager (Stan's Assets Android Native): the signed-in Google Play player (GooglePlayConnection.Player, its id as its name too), none while not signed in.
public class GooglePlayManager : SA.Common.Pattern.Singleton<GooglePlayManager>
{
	public GooglePlayerTemplate player
	{
		get
		{
			if (GooglePlayConnection.State != GPConnectionState.STATE_CONNECTED)
				return null;
			return new GooglePlayerTemplate { playerId = GooglePlayConnection.Player, name = GooglePlayConnection.Player };
		}
	}
}
