// Stand-in for UnityEngine.Application (Unity engine): an Android player in the device's language; OpenURL hands the address to the device's browser (StandIn.Engine.PageOpened), Quit tells StandIn.Engine.
using UnityEngine.StandIn;

namespace UnityEngine
{
	public static class Application
	{
		public static int targetFrameRate = -1;
		public static bool runInBackground;

		public static string persistentDataPath
		{
			get { return Engine.PersistentFolder; }
		}

		public static RuntimePlatform platform
		{
			get { return RuntimePlatform.Android; }
		}

		public static SystemLanguage systemLanguage
		{
			get { return SystemLanguage.English; }
		}

		// The device's browser opens the address, outside the game.
		public static void OpenURL(string url)
		{
			Engine.OpenPage("browser " + url);
		}

		public static void Quit()
		{
			Engine.QuitRequested = true;
		}
	}
}
