// Stand-in for TuneSDK.Tune (Tune attribution SDK): nothing is sent anywhere; it keeps the settings it is given and the events it is asked to measure.
using System.Collections.Generic;

namespace TuneSDK
{
	public static class Tune
	{
		private static string advertiserId;
		private static string conversionKey;
		private static bool autoCollectDeviceLocation = true;
		private static string userId;
		private static bool payingUser;
		private static int sessionCount;
		private static readonly List<TuneEvent> measuredEvents = new List<TuneEvent>();

		public static void Init(string advertiserId, string conversionKey)
		{
			Tune.advertiserId = advertiserId;
			Tune.conversionKey = conversionKey;
		}

		public static void SetShouldAutoCollectDeviceLocation(bool autoCollect)
		{
			autoCollectDeviceLocation = autoCollect;
		}

		public static void MeasureSession()
		{
			sessionCount++;
		}

		public static void MeasureEvent(string eventName)
		{
			MeasureEvent(new TuneEvent(eventName));
		}

		public static void MeasureEvent(TuneEvent tuneEvent)
		{
			measuredEvents.Add(tuneEvent);
		}

		public static void SetUserId(string id)
		{
			userId = id;
		}

		public static bool GetIsPayingUser()
		{
			return payingUser;
		}

		public static void SetPayingUser(bool isPayingUser)
		{
			payingUser = isPayingUser;
		}
	}
}
