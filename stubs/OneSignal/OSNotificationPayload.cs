// Stand-in for OSNotificationPayload (OneSignal push SDK): the content of a push notification.
public class OSNotificationPayload
{
	public string body;
}
