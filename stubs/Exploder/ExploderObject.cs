// Stand-in for Exploder.ExploderObject (Exploder mesh-explosion plug-in): keeps its settings; an explosion here cuts no meshes, makes no fragments and reports itself finished at once.
using UnityEngine;

namespace Exploder
{
	public class ExploderObject : MonoBehaviour
	{
		public delegate void OnExplosion(float timeMS, ExplosionState state);

		public enum ExplosionState
		{
			ExplosionFinished,
		}

		public DeactivateOptions DeactivateOptions = DeactivateOptions.None;
		public float DeactivateTimeout = 10f;
		public int FragmentPoolSize = 200;
		public bool UseForceVector = false;
		public Vector3 ForceVector;
		public float Force = 30f;
		public int TargetFragments = 30;
		public FragmentOption FragmentOptions = new FragmentOption();

		public void ExplodeRadius(OnExplosion callback)
		{
			FragmentPool.Create();
			if (callback != null)
				callback(0f, ExplosionState.ExplosionFinished);
		}
	}
}
