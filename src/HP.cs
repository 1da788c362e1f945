/*
 * Tracks a character's health, plays hit feedback, and drives death, invincibility, a one-time
 * extra life and the berserker effect. OnDamage subtracts physical damage, which is zero for
 * network players and suspended hits. It then plays damage effects, revives from extraLife, or
 * calls OnDie, which notifies the owning MoveController. Hit feedback blinks mesh renderers from a
 * blink colour and intensity back to the values saved by SetBlinkMaterial, advanced each frame by
 * Update. SetParticlePrefabs has to run before hits so that pooled particles, or audio when
 * GameCore.useCensored is set, are ready.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Ire
{
	public class HP : MonoBehaviour 
	{
		public float maxHealth = 1000f;
		public float health;
		public float blinkTime = 0.2f;
		public Color blinkColor = Color.yellow;

		bool invincible = false;
		
		/// <summary>
		/// When censored, the small and big prefabs only supply a PlayAudio component; otherwise
		/// every prefab is spawned as a particle.
		/// </summary>
		public Transform smallDamagePrefab = null;
		public Transform bigDamagePrefab = null;
		public Transform fireDamagePrefab = null;
		public Transform windDamagePrefab = null;
		public Transform electronicDamagePrefab = null;
		public Transform darknessDamagePrefab = null;

		MoveController owner = null;
		float blinkIntensity;
		PlayAudio smallDamageAudio = null;
		PlayAudio bigDamageAudio = null;
		private GameObject berserker = null;

		/// <summary>
		/// Material values captured before blinking so that each renderer can be restored
		/// afterwards.
		/// </summary>
		private class SaveMaterial
		{
			public float intensity;
			public Color color;
		}
		
		private Dictionary<Renderer, SaveMaterial> blinkMaterials;
		
		float curBlinkTime;
		/// <summary>
		/// Health granted on a killing blow; 0 means unset and -1 means already spent, so
		/// SetExtraLife cannot arm it again.
		/// </summary>
		float extraLife;
		public bool IsInvincible { get { return invincible; } }
		public bool IsAlive { get { if (health > 0f) return true; return false; } }
		public float NormalizedHP { get { return health / maxHealth; } }
		public float ExtraLife { get { return extraLife; } }
		
		void Awake()
		{
			owner = GetComponent<MoveController>();
		}
		
		/// <summary>
		/// Registers each assigned prefab with the owner's particle pool. In censored mode it keeps
		/// only the audio of the small and big hit prefabs, while fire, wind, electronic and
		/// darkness prefabs are pooled in both modes.
		/// </summary>
		public void SetParticlePrefabs()
		{
			if (null == owner)
				owner = GetComponent<MoveController>();
			
			if (null != smallDamagePrefab)
			{
				if (GameCore.useCensored == true)
				{
					smallDamageAudio = smallDamagePrefab.GetComponent<PlayAudio>();
				}
				else
				{
					Pools.AddToParticlePool(owner, smallDamagePrefab.gameObject);
				}
			}
			
			if (null != bigDamagePrefab)
			{
				if (GameCore.useCensored == true)
				{
					bigDamageAudio = bigDamagePrefab.GetComponent<PlayAudio>();
				}
				else
				{
					Pools.AddToParticlePool(owner, bigDamagePrefab.gameObject);
				}
			}
			
			if (null != fireDamagePrefab)
				Pools.AddToParticlePool(owner, fireDamagePrefab.gameObject);
			
			if (null != windDamagePrefab)
				Pools.AddToParticlePool(owner, windDamagePrefab.gameObject);
			
			if (null != electronicDamagePrefab)
				Pools.AddToParticlePool(owner, electronicDamagePrefab.gameObject);
			
			if (null != darknessDamagePrefab)
				Pools.AddToParticlePool(owner, darknessDamagePrefab.gameObject);
			
		}

		void OnDestroy()
		{
			// Clears the references used by the current mode and returns any berserker effect to
			// the pool.
			if (GameCore.useCensored == true)
			{
				smallDamageAudio = null;
				bigDamageAudio = null;
			}
			else
			{
				smallDamagePrefab = null;
				bigDamagePrefab = null;
			}
			
			fireDamagePrefab = null;
			windDamagePrefab = null;
			electronicDamagePrefab = null;
			darknessDamagePrefab = null;

			DestroyBerserkerEffect();
		}
		
		/// <summary>
		/// Restores full health and clears berserker and invincibility; blink state and extraLife
		/// are left unchanged.
		/// </summary>
		public void Reset()
		{
			health = maxHealth;
			
			DestroyBerserkerEffect();
			UnInvincible();
		}
		
		void Update()
		{
			UpdateBlink();
		}
		
		void UpdateBlink()
		{
			if (null == blinkMaterials)
				return;
			
			if (curBlinkTime > 0.0f)
			{
				float intensity = 1.0f;
				Color color = Color.white;
				
				// The lerp factor 1 - remaining/blinkTime rises from 0 to 1, so with blinkTime 0.2
				// and 0.05 s left, colours sit 75% of the way from blinkColor back to the saved
				// colour.
				curBlinkTime -= Time.deltaTime;
				if (curBlinkTime > 0.0f)
				{
					var dictEnumerator = blinkMaterials.GetEnumerator();
					while (dictEnumerator.MoveNext())
					{
						intensity = Mathf.Lerp(blinkIntensity, dictEnumerator.Current.Value.intensity, 1.0f - (curBlinkTime / blinkTime));
						color = Color.Lerp(blinkColor, dictEnumerator.Current.Value.color, 1.0f - (curBlinkTime / blinkTime));
						SetBlink(dictEnumerator.Current.Key, intensity, color);
					}
				}
				else
				{
					// When the timer expires, ClearBlink writes the saved values back and zeroes
					// the timer.
					ClearBlink();
				}
			}
		}
		
		void ClearBlink()
		{
			if (null == blinkMaterials)
				return;
			
			var dictEnumerator = blinkMaterials.GetEnumerator();
			while (dictEnumerator.MoveNext())
			{
				SetBlink(dictEnumerator.Current.Key, dictEnumerator.Current.Value.intensity, dictEnumerator.Current.Value.color);
			}
			
			curBlinkTime = 0.0f;
		}
		
		void SetBlink(Renderer r, float intensity, Color color)
		{
			// Skips destroyed or disabled renderers.
			if (null == r || false == r.enabled)
			{
				return;
			}
			
			// Reading Renderer.material gives this renderer its own material instance, so the
			// blink does not change a shared material.
			if (r.enabled && r.material != null)
			{
				if (r.material.HasProperty("_Intensity") == true)
				{
					r.material.SetFloat("_Intensity", intensity);
				}

				if (r.material.HasProperty("_Color") == true)
				{
					r.material.SetColor("_Color", color);
				}
			}
		}
		
		/// <summary>
		/// Builds the renderer table on the first call, and later calls only restore saved values.
		/// A blinkTime of 0 or less leaves blinkMaterials null, so UpdateBlink never blinks.
		/// Renderers added after the first call are not captured.
		/// </summary>
		public void SetBlinkMaterial(float blink_intensity)
		{
			if (blinkTime <= 0f)
				return;
			
			if (null == blinkMaterials)
			{
				blinkMaterials = new Dictionary<Renderer, SaveMaterial>();
				
				Renderer[] renderers = GetComponentsInChildren<Renderer>();
				foreach (var item in renderers)
				{
					if (false == item.IsValidRenderer())
					{
						continue;
					}
					
					if (item is MeshRenderer || item is SkinnedMeshRenderer)
					{
						SaveMaterial saved = new SaveMaterial();
						
						if (item.material.HasProperty("_Intensity") == true)
						{
							saved.intensity = item.material.GetFloat("_Intensity");
						}

						if (item.material.HasProperty("_Color") == true)
						{
							saved.color = item.material.GetColor("_Color");
						}

						blinkMaterials.Add(item, saved);
					}
				}
			}
			else
			{
				var dictEnumerator = blinkMaterials.GetEnumerator();
				while (dictEnumerator.MoveNext())
				{
					SetBlink(dictEnumerator.Current.Key, dictEnumerator.Current.Value.intensity, dictEnumerator.Current.Value.color);
				}
			}
			
			blinkIntensity = blink_intensity;
			// Resetting the timer ends any blink in progress; the next PlayDamageEffect starts it
			// again.
			curBlinkTime = 0.0f;
		}
		
		/// <summary>
		/// Damage is applied before anything else, and a lethal result is handled before
		/// invincibility is checked, so invincibility only suppresses hit effects, not damage or
		/// death.
		/// </summary>
		public void OnDamage(Affect_Damage affect, bool is_suspend = false)
		{
			if (false == IsAlive)
				return;
			
			float damage = affect.GetPhysicalDamage();
			
			if (is_suspend)
				damage = 0f;
			
			// check NetPlayer
			if (owner.IsNetPlayer())
			{
				damage = 0f;
			}

			if (owner.IsNetPlayer() == false)
				health -= damage;
			
			if (health <= 0f)
			{
				PlayDamageEffect(affect);
				
				if (extraLife > 0f)
				{
					// With maxHealth 1000, extraLife 300 revives at 300 and extraLife 1500 is
					// clamped to 1000.
					health = Mathf.Clamp(extraLife, 0f, maxHealth);
					extraLife = -1f;
					owner.UseExtraLife();
					CheckIfBerserker();
				}
				else
				{
					health = 0f;
					
					OnDie(affect);
				}
			}
			else
			{
				if (invincible == false)
				{
					PlayDamageEffect(affect);
					
					CheckIfBerserker();
				}
			}
		}
		
		void PlayDamageEffect(Affect_Damage affect)
		{
			// Starts the blink, which UpdateBlink counts down.
			curBlinkTime = blinkTime;
			
			// Guarded hits (guard level above 0) only blink, with no hit or elemental effect.
			if (affect.GetGuardLevel() <= 0)
			{
				// hit effect & audio
				bool is_big = affect.IsBigDamage();
				
				if (GameCore.useCensored == true)
				{
					if (is_big == true)
					{
						if (null != bigDamageAudio)
						{
							AudioController.Play(bigDamageAudio.audioName, owner.CachedTransform.position);
						}
					}
					else
					{
						if (null != smallDamageAudio)
						{
							AudioController.Play(smallDamageAudio.audioName, owner.CachedTransform.position);
						}
					}
				}
				else
				{
					if (is_big == true)
					{
						if (null != bigDamagePrefab)
						{
							owner.CreateParticle(bigDamagePrefab, "Center", false);
						}
					}
					else
					{
						if (null != smallDamagePrefab)
						{
							owner.CreateParticle(smallDamagePrefab, "Center", false);
						}
					}
				}
				
				
				// elemental effect
				if (ActionType.None != affect.GetActionType())
				{
					Transform prefab = null;
					// A resistance of 3000 or more suppresses the matching element effect; a
					// missing Ability never suppresses it.
					float resist_bound = 3000f;
					
					switch (affect.Creator.ElementType)
					{
						case ElementType.Fire:
							if ((null == owner.Ability) || (owner.Ability.FireResist < resist_bound))
								prefab = fireDamagePrefab;
							break;
						case ElementType.Wind:
							if ((null == owner.Ability) || (owner.Ability.WindResist < resist_bound))
								prefab = windDamagePrefab;
							break;
						case ElementType.Electronic:
							if ((null == owner.Ability) || (owner.Ability.ElectronicResist < resist_bound))
								prefab = electronicDamagePrefab;
							break;
						case ElementType.Darkness:
							if ((null == owner.Ability) || (owner.Ability.DarknessResist < resist_bound))
								prefab = darknessDamagePrefab;
							break;
						default:
							break;
					}
					
					if (null != prefab)
					{
						owner.CreateParticle(prefab, "Center", true);
					}
				}
			}
		} 

		/// <summary>
		/// Can be called directly; it clears blink, invincibility and berserker before notifying
		/// the owner. CauseOfDeath needs an affect with a creator, and owner.OnDie is skipped for
		/// network players.
		/// </summary>
		public void OnDie(Affect_Damage affect)
		{
			health = 0f;
			ClearBlink();
			UnInvincible();
			
			DestroyBerserkerEffect();
			
			if (null != affect && null != affect.Creator)
			{
				owner.CauseOfDeath(affect);
			}
			
			if (owner.IsNetPlayer() == false)
				owner.OnDie(affect);
		}
		
		/// <summary>
		/// Builds a self-inflicted damage affect and passes it straight to OnDie, skipping damage,
		/// extra life and invincibility.
		/// </summary>
		public void KillMySelf(DestructionType destruction_type = DestructionType.Normal)
		{
			if (false == IsAlive)
				return;
			
			Affect_KillMySelf affect = null;
			
			SDataAffect data = new SDataAffect();
			if (null != data)
			{
				data.Type = AffectType.Damage;
				data.DestructionType = destruction_type;
				data.AttackRate = 10000;
				data.ElementRate = 10000;
				data.AbnormalRate = 10000;
				data.DefenseRate = 10000;
				data.NormalAttackLevel = 1;
				data.GuardAttackLevel = 1;
				data.Defensible = false;
				data.NumDot = 1;
				data.EffectName = string.Empty;
				data.EffectDummyName = string.Empty;
				data.Fatal = false;
				
				affect = new Affect_KillMySelf();
				affect.Init(owner, owner, ActionType.Enclose, data, Vector3.zero, false);
				
				OnDie(affect);
			}
		}

		/// <summary>
		/// A call while the timer is pending is ignored, so the first delay is not extended.
		/// </summary>
		public void Invincible(float delay)
		{
			if (false == IsAlive)
				return;
			
			if (false == IsInvoking("UnInvincible"))
			{
				invincible = true;
				Invoke("UnInvincible", delay);
			}
		}
		
		public void UnInvincible()
		{
			CancelInvoke("UnInvincible");
			invincible = false;
		}
		
		/// <summary>
		/// Heals within 0 to maxHealth, so 900 + 300 with a maximum of 1000 gives 1000; a dead
		/// character cannot be healed.
		/// </summary>
		public void AddHP(float add)
		{
			if (false == IsAlive)
				return;
			
			health += add;
			health = Mathf.Clamp(health, 0f, maxHealth);
			
			CheckIfBerserker();
		}

		public void SetExtraLife(float extra_life)
		{
			if (extra_life <= 0f)
				return;
			
			if (0f == extraLife)
				extraLife = extra_life;
		}
		
		/// <summary>
		/// Spawns the berserker skill's particle once while the owner reports positive berserker
		/// power, and despawns it when the power is 0 or below.
		/// </summary>
		public void CheckIfBerserker()
		{
			float berserker_power = owner.GetBerserkerPower();
			if (berserker_power > 0f)
			{
				if (null == berserker)
				{
					SDataSkill data = SystemDataMgr.Instance.PlayerSkillMgr.FindSkill(BMNet.SkillType.Berserker);
					if (null != data)
						berserker = data.ShowParticleEffect(owner);
				}
			}
			else
			{
				DestroyBerserkerEffect();
			}
		}
		
		void DestroyBerserkerEffect()
		{
			if (null != berserker)
			{
				Pools.Despawn(berserker);
			}
			berserker = null;
		}
	}
}
