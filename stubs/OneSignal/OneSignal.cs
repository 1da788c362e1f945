// Stand-in for OneSignal (OneSignal push SDK): there is no push service here, so it keeps the settings and tags it is given, never reports ids, and a notification arrives only by a test's own call (ReceiveNotificationForTest).
using System;
using System.Collections.Generic;

public class OneSignal
{
	public enum OSInFocusDisplayOption
	{
		None,
	}

	// Setting up OneSignal: each call keeps a setting and gives the builder back.
	public class UnityBuilder
	{
		internal string appID;
		internal string googleProjectNumber;
		internal Action<OSNotification> notificationReceivedDelegate;
		internal OSInFocusDisplayOption inFocusDisplayType;

		public UnityBuilder HandleNotificationReceived(Action<OSNotification> inNotificationReceivedDelegate)
		{
			notificationReceivedDelegate = inNotificationReceivedDelegate;
			return this;
		}

		public UnityBuilder InFocusDisplaying(OSInFocusDisplayOption display)
		{
			inFocusDisplayType = display;
			return this;
		}

		public void EndInit()
		{
			builder = this;
		}
	}

	public static Action<string, string> idsAvailableDelegate;

	private static UnityBuilder builder;
	private static readonly Dictionary<string, string> tags = new Dictionary<string, string>();

	public static UnityBuilder StartInit(string appID, string googleProjectNumber)
	{
		return new UnityBuilder { appID = appID, googleProjectNumber = googleProjectNumber };
	}

	public static void ClearOneSignalNotifications()
	{
	}

	// The ids would come once the device registers for push, which never happens here.
	public static void IdsAvailable(Action<string, string> inIdsAvailableDelegate)
	{
		idsAvailableDelegate = inIdsAvailableDelegate;
	}

	// A push the service sends arrives at the handler the game set up; only a test's own call sends one here.
	public static void ReceiveNotificationForTest(string body)
	{
		if (builder != null && builder.notificationReceivedDelegate != null)
			builder.notificationReceivedDelegate(new OSNotification { payload = new OSNotificationPayload { body = body } });
	}

	public static void SendTags(Dictionary<string, string> newTags)
	{
		foreach (KeyValuePair<string, string> pair in newTags)
			tags[pair.Key] = pair.Value;
	}
}
