// Stand-in for UnityEngine.RigidbodyInterpolation (Unity engine): how a Rigidbody's drawn motion is smoothed.
namespace UnityEngine
{
	public enum RigidbodyInterpolation
	{
		None = 0,
		Interpolate = 1,
		Extrapolate = 2
	}
}
