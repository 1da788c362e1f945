// Stand-in for UnityEngine.SceneManagement.SceneManager (Unity engine): loads the scenes StandIn.Engine's host builds, at the end of the frame.
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
	/// <summary>
	/// Unlike Unity, there is no LoadSceneAsync, UnloadSceneAsync, SetActiveScene or sceneLoaded
	/// event here; each LoadScene is queued on Engine, which loads it at the end of the frame.
	/// </summary>
	public static class SceneManager
	{
		public static int sceneCount
		{
			get { return Engine.LoadedScenes.Count; }
		}

		public static Scene GetActiveScene()
		{
			return Engine.ActiveScene;
		}

		public static Scene GetSceneByName(string name)
		{
			foreach (Scene s in Engine.LoadedScenes)
			{
				if (s.name == name)
					return s;
			}
			return new Scene();
		}

		public static void LoadScene(int sceneBuildIndex)
		{
			LoadScene(sceneBuildIndex, LoadSceneMode.Single);
		}

		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
		{
			Engine.QueueScene(sceneBuildIndex, mode);
		}

		public static void LoadScene(string sceneName)
		{
			LoadScene(sceneName, LoadSceneMode.Single);
		}

		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			Engine.QueueScene(Engine.SceneIndex(sceneName), mode);
		}

		public static bool UnloadScene(int sceneBuildIndex)
		{
			return UnloadScene(Engine.SceneName(sceneBuildIndex));
		}

		public static bool UnloadScene(string sceneName)
		{
			if (sceneName == null || !GetSceneByName(sceneName).isLoaded)
				return false;
			Engine.UnloadScene(sceneName);
			return true;
		}
	}
}
