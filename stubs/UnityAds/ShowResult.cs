// Stand-in for UnityEngine.Advertisements.ShowResult (Unity Ads): how an ad ended.
namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed,
		Skipped,
		Finished,
	}
}
