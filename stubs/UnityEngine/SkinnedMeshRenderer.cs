// Stand-in for UnityEngine.SkinnedMeshRenderer (Unity engine): a Renderer for a skinned character mesh; draws nothing.
namespace UnityEngine
{
	public class SkinnedMeshRenderer : Renderer
	{
	}
}
