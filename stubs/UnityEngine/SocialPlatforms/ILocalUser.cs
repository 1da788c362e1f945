// Stand-in for UnityEngine.SocialPlatforms.ILocalUser (Unity engine): the scripts import UnityEngine.SocialPlatforms but use none of it; this type only makes the namespace exist.
namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
	}
}
