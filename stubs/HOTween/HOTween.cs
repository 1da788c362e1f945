// Stand-in for Holoville.HOTween (tween plug-in): the scripts only import the namespace and call nothing in it, so this holds no members.
namespace Holoville.HOTween
{
	public static class HOTween
	{
	}
}
