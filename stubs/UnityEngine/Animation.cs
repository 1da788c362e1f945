// Stand-in for UnityEngine.Animation (Unity engine): the legacy animation player; keeps which clip it was told to play.
namespace UnityEngine
{
	public class Animation : Behaviour
	{
		string m_Playing;

		// Plays the default clip.
		public bool Play()
		{
			return Play("");
		}

		public bool Play(string animation)
		{
			m_Playing = animation ?? "";
			return true;
		}
	}
}
