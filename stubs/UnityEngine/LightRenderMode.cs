// Stand-in for UnityEngine.LightRenderMode (Unity engine): how a Light is rendered.
namespace UnityEngine
{
	public enum LightRenderMode
	{
		Auto = 0,
		ForcePixel = 1,
		ForceVertex = 2
	}
}
