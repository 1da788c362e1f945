// Stand-in for UnityEngine.PhysicMaterialCombine (Unity engine): how two physic materials' friction combine.
namespace UnityEngine
{
	public enum PhysicMaterialCombine
	{
		Average = 0,
		Minimum = 2,
		Multiply = 1,
		Maximum = 3
	}
}
