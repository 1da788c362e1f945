// Stand-in for UnityEngine.Networking.UnityWebRequest (Unity engine): the scripts import UnityEngine.Networking but use none of it (they use WWW); this type only makes the namespace exist.
namespace UnityEngine.Networking
{
	public class UnityWebRequest
	{
	}
}
