/*
 * Configures an attached Exploder component for each destruction type and then triggers a radius
 * explosion. Awake caches the exploder and caps each fragment count at its fragment pool size.
 * Explode moves this object to the hit point and points the force along the normalized force
 * vector. It then copies the chosen type's force, fragment count and velocity limits into the
 * exploder and calls ExplodeRadius with the caller's callback. With no ExploderObject on the same
 * object, Explode does nothing.
 */
using UnityEngine;

namespace Ire
{
	public class Explosive : MonoBehaviour {
		public float cutForce = 5f;
		public float blastForce = 5f;
		public float slashForce = 0f;
		public int cutFragments = 5;
		public int blastFragments = 10;
		public int slashFragments = 4;
		public float cutMaxVelocity = 100f;
		public float blastMaxVelocity = 100f;
		public float slashMaxVelocity = 100f;

		Exploder.ExploderObject exploder;
		
		/// <summary>
		/// Returns the exploder's deactivate timeout only when it deactivates by timeout;
		/// otherwise, or with no exploder, it returns 0.
		/// </summary>
		public float DeactivateTimeout { get { if (null != exploder && Exploder.DeactivateOptions.Timeout == exploder.DeactivateOptions) return exploder.DeactivateTimeout; return 0f; } }

		void Awake()
		{
			exploder = GetComponent<Exploder.ExploderObject>();
			if (null != exploder)
			{
				// Clamping means a request for 10 blast fragments with a pool of 6 asks for 6.
				if (cutFragments > exploder.FragmentPoolSize)
					cutFragments = exploder.FragmentPoolSize;
				if (blastFragments > exploder.FragmentPoolSize)
					blastFragments = exploder.FragmentPoolSize;
				if (slashFragments > exploder.FragmentPoolSize)
					slashFragments = exploder.FragmentPoolSize;
			}
		}

		public void Explode(DestructionType type, Vector3 pos, Vector3 force_vector, Exploder.ExploderObject.OnExplosion callback)
		{
			if (null != exploder)
			{
				transform.position = pos;
				
				exploder.UseForceVector = true;
				exploder.ForceVector = force_vector.normalized;
				
				// A type other than Cut, Blast or Slash keeps the force and fragment settings from
				// the previous call.
				switch (type)
				{
				case DestructionType.Cut:
					exploder.Force = cutForce;
					exploder.TargetFragments = cutFragments;
					exploder.FragmentOptions.MaxVelocity = cutMaxVelocity;
					exploder.FragmentOptions.MaxAngularVelocity = 1f;
					exploder.FragmentOptions.AngularVelocity = 0f;
					exploder.FragmentOptions.RandomAngularVelocityVector = false;
					break;
				case DestructionType.Blast:
					exploder.Force = blastForce;
					exploder.TargetFragments = blastFragments;
					exploder.FragmentOptions.MaxVelocity = blastMaxVelocity;
					exploder.FragmentOptions.MaxAngularVelocity = 100f;
					exploder.FragmentOptions.AngularVelocity = 10f;
					exploder.FragmentOptions.RandomAngularVelocityVector = true;
					break;
				case DestructionType.Slash:
					exploder.Force = slashForce;
					exploder.TargetFragments = slashFragments;
					exploder.FragmentOptions.MaxVelocity = slashMaxVelocity;
					exploder.FragmentOptions.MaxAngularVelocity = 100f;
					exploder.FragmentOptions.AngularVelocity = 1f;
					exploder.FragmentOptions.RandomAngularVelocityVector = false;
					break;
				}
				
				exploder.ExplodeRadius(callback);
			}
		}
	}
}
