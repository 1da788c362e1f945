// Stand-in for UnityEngine.Advertisements.Advertisement (Unity Ads): no ad can be had here, so none is ever ready and showing one fails.
namespace UnityEngine.Advertisements
{
	public static class Advertisement
	{
		private static string gameId;

		public static void Initialize(string gameId)
		{
			Advertisement.gameId = gameId;
		}

		public static bool IsReady(string placementId)
		{
			return false;
		}

		public static void Show(string placementId, ShowOptions showOptions)
		{
			if (showOptions != null && showOptions.resultCallback != null)
				showOptions.resultCallback(ShowResult.Failed);
		}
	}
}
