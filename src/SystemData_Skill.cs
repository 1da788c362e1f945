/*
 * Holds serialized skill definitions and spawns each skill's particle effect. SystemData_Skill
 * keeps the array of SDataSkill entries. ShowParticleEffect loads the effect prefab on first use,
 * registers it with the particle pool, and spawns a pooled instance. It attaches the instance to a
 * dummy bone named by the entry, or else to the spawner's own transform. The loaded prefab is
 * cached per entry until Clear drops it.
 */
using System;
using UnityEngine;
using BMNet;

namespace Ire
{
	// 테이블 초기화할 때 참조될 타입
	[Serializable]
	public class SystemData_Skill : SystemData_Base
	{
		[SerializeField]
		public SDataSkill[] data = null;
	}

	// (내부)
	[Serializable]
	public class SDataSkill
	{
		[SerializeField]
		public SkillType Type;
		[SerializeField]
		public int Grade;
		[SerializeField]
		public int MinValue;
		[SerializeField]
		public int MaxValue;
		[SerializeField]
		public int KeepTime;

		[SerializeField]
		public Ability Ability = new Ability();
		
		[SerializeField]
		public string EffectName;
		[SerializeField]
		public string EffectDummyName;
		[SerializeField]
		public string IconName;
		
		/// <summary>
		/// Not serialized. It is filled on demand by Init and reset by Clear.
		/// </summary>
		private GameObject particlePrefab = null;
		
		/// <summary>
		/// Loads the prefab at most once while the cache holds it. For example, EffectName "Fire"
		/// gives the path "SkillEffect/Fire". If the resource is not found, the cache stays null
		/// and nothing is pooled.
		/// </summary>
		private void Init(MoveController spawner)
		{
			// skill effect prefab
			if (this.EffectName != string.Empty)
			{
				if (particlePrefab == null)
				{
					string relativePath = Util.AppendString("SkillEffect/" + EffectName);
					particlePrefab = ResourcesMgr.LoadResource(relativePath) as GameObject;
				}
				
				if (particlePrefab != null)
				{
					// pooling (using Spawner)
					Pools.AddToParticlePool(spawner, particlePrefab);
				}
			}
			else
			{
				// 에러 방지
				this.particlePrefab = null;
			}
		}
		
		/// <summary>
		/// After this call, the next ShowParticleEffect reloads the prefab and adds it to the pool
		/// again.
		/// </summary>
		public void Clear()
		{
			particlePrefab = null;
		}
		
		public GameObject GetEffectPrefab()
		{
			return particlePrefab;
		}

		public GameObject ShowParticleEffect(MoveController spawner)
		{
			// Lazy loading means the first call for a skill also does the resource load and pool
			// registration.
			if (particlePrefab == null)
			{
				Init(spawner);
			}			
			
			if (particlePrefab != null)
			{
				Transform parent = spawner.CachedTransform;
				// A dummy name is only used when the spawner has a CharacterAnimation. A dummy
				// that cannot be found falls back to the spawner's transform.
				if (EffectDummyName != string.Empty && spawner.CharacterAnimation != null)
				{
					parent = spawner.CharacterAnimation.GetDummyObject(EffectDummyName);
					if (parent == null)
						parent = spawner.CachedTransform;
				}
				
				// spawn
				GameObject particle = Pools.SpawnParticle(spawner, particlePrefab, parent.position, parent.rotation);
				if (particle != null)
				{
					Transform tr = particle.transform;
					// Reparenting and zeroing the local pose keep the effect locked to the parent
					// as it moves.
					tr.parent = parent;
					tr.localPosition = Vector3.zero;
					tr.localRotation = Quaternion.identity;
					
					particle.SetActive(true);

					return particle;
				}
			}
			return null;
		}
	};	
}
