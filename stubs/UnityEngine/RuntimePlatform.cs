// Stand-in for UnityEngine.RuntimePlatform (Unity engine): the platform the player runs on.
namespace UnityEngine
{
	public enum RuntimePlatform
	{
		IPhonePlayer = 8,
		Android = 11
	}
}
