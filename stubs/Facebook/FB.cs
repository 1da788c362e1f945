// Stand-in for Facebook.Unity.FB (Facebook SDK): Facebook cannot be reached here, so Init answers at once without initialising.
using System;

namespace Facebook.Unity
{
	public static class FB
	{
		public static bool IsInitialized
		{
			get { return false; }
		}

		public static void Init(Action onInitComplete)
		{
			if (onInitComplete != null)
				onInitComplete();
		}

		public static void ActivateApp()
		{
		}
	}
}
