// Stand-in for UnityEngine.Assertions.Assert (Unity engine): the scripts import UnityEngine.Assertions but call none of it; this type only makes the namespace exist.
namespace UnityEngine.Assertions
{
	public static class Assert
	{
	}
}
