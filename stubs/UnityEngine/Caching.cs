// Stand-in for UnityEngine.Caching (Unity engine): the asset-bundle cache settings; bundles are read from data/, so it only keeps them.
namespace UnityEngine
{
	public static class Caching
	{
		public static long maximumAvailableDiskSpace = long.MaxValue;
	}
}
