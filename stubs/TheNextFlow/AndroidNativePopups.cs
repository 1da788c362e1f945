// Stand-in for TheNextFlow.UnityPlugins.AndroidNativePopups (Android native popups plug-in): there is no Android dialog here, so a picker never opens nor answers.
using System;

namespace TheNextFlow.UnityPlugins
{
	public static class AndroidNativePopups
	{
		public static void OpenDatePickerDialog(int year, int month, int day, Action<int, int, int> onDatePicked)
		{
		}
	}
}
