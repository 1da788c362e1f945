// Stand-in for GooglePlayManager (Stan's Assets Android Native): the signed-in Google Play player, which is none here since sign-in always fails.
public class GooglePlayManager : SA.Common.Pattern.Singleton<GooglePlayManager>
{
	public GooglePlayerTemplate player
	{
		get { return null; }
	}
}
