// Stand-in for OSNotification (OneSignal push SDK): a received push notification.
public class OSNotification
{
	public OSNotificationPayload payload;
}
