// Stand-in for UnityEngine.Light (Unity engine): keeps its settings; lights nothing.
namespace UnityEngine
{
	public class Light : Behaviour
	{
		public LightType type { get; set; } = LightType.Point;
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1f;
		public float range { get; set; } = 10f;
		public LightRenderMode renderMode { get; set; }
		public int cullingMask { get; set; } = -1;
	}
}
