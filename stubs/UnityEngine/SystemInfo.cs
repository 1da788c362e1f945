// Stand-in for UnityEngine.SystemInfo (Unity engine): a fixed description of the device.
namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier { get { return "5f3c0d9a2b7e4c18a6d1e0f9b2c4a7d3"; } }
		public static bool supportsShadows { get { return true; } }
	}
}
