// Stand-in for Exploder.FragmentOption (Exploder mesh-explosion plug-in): how fast the fragments of an explosion may fly and spin.
namespace Exploder
{
	public class FragmentOption
	{
		public float MaxVelocity = 1000f;
		public float MaxAngularVelocity = 1000f;
		public float AngularVelocity = 1f;
		public bool RandomAngularVelocityVector = true;
	}
}
