// Stand-in for UnityEngine.Advertisements.ShowOptions (Unity Ads): what to call when an ad ends.
using System;

namespace UnityEngine.Advertisements
{
	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}
}
