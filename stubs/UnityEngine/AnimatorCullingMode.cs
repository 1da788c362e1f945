// Stand-in for UnityEngine.AnimatorCullingMode (Unity engine): when an Animator animates while unseen.
namespace UnityEngine
{
	public enum AnimatorCullingMode
	{
		AlwaysAnimate = 0,
		CullUpdateTransforms = 1,
		CullCompletely = 2
	}
}
