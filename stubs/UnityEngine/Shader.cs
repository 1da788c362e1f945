// Stand-in for UnityEngine.Shader (Unity engine): a named shader reference; nothing is drawn.
namespace UnityEngine
{
	public class Shader : Object
	{
	}
}
