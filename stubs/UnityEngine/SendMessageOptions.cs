// Stand-in for UnityEngine.SendMessageOptions (Unity engine): whether SendMessage complains when nothing receives it.
namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}
}
