// Stand-in for UnityEngine.PhysicMaterial (Unity engine): friction settings of a collider, kept as given.
namespace UnityEngine
{
	public class PhysicMaterial : Object
	{
		public float staticFriction { get; set; } = 0.6f;
		public float dynamicFriction { get; set; } = 0.6f;
		public PhysicMaterialCombine frictionCombine { get; set; }
	}
}
