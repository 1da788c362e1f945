// Stand-in for UnityEngine.QualitySettings (Unity engine): quality settings kept as set.
namespace UnityEngine
{
	public static class QualitySettings
	{
		public static int masterTextureLimit { get; set; }
		public static int particleRaycastBudget { get; set; } = 256;
	}
}
