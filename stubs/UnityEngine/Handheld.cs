// Stand-in for UnityEngine.Handheld (Unity engine): counts vibrations; there is no device to shake.
namespace UnityEngine
{
	public static class Handheld
	{
		public static int VibrateCount;

		public static void Vibrate()
		{
			VibrateCount++;
		}
	}
}
