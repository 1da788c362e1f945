/*
 * Steps child particle systems by real elapsed time, so they keep moving while Time.timeScale
 * slows or stops the game.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ire
{
	public class UnscaledTimeParticle : MonoBehaviour
	{
		private List<ParticleSystem> particleSystems;
		
		public UnscaledTimeParticle ()
		{
		}
		
		void Start()
		{
			// Only systems present at Start are collected; ones added later are not stepped.
			this.particleSystems = new List<ParticleSystem>(GetComponentsInChildren<ParticleSystem>());
		}	
		// Update is called once per frame
		void Update ()
		{
			if(this.particleSystems == null)
				return;
			
			foreach(ParticleSystem particle in this.particleSystems)
			{
				particle.Simulate(Time.unscaledDeltaTime, true, false);
			}
		}
	}
}
