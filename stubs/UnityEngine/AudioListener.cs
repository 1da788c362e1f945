// Stand-in for UnityEngine.AudioListener (Unity engine): the scene's ears; nothing is heard.
namespace UnityEngine
{
	public class AudioListener : Behaviour
	{
	}
}
