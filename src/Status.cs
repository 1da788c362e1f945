/*
 * Tracks a character's combat gauges: groggy buildup that starts a groggy affect, stability that
 * picks the hit-reaction step, a super combo gauge, and abnormal statuses by type. Damage comes in
 * through OnDamage (super combo, groggy, abnormals) and GetHitStep (stability), and both are gated
 * by the owner's animation state and by groggy. Update fills the super combo gauge over time and,
 * once StartStabilityDec fires after a quiet delay, drains stability. Abnormals are built in Awake
 * from the serialized array, and Reset and OnDie are passed on to them.
 */
using UnityEngine;
using System.Collections.Generic;
using BMNet;

namespace Ire
{
	public class Status : MonoBehaviour 
	{
		[System.Serializable]
		public class AbnormalStatus
		{
			public AbnormalType Type = AbnormalType.None;
			public float maxValue = 1000f;
		}
		
		private float maxGroggy;
		
		private SDataAffect groggyAffectData;
		private float groggy;
		private Affect affectGroggy = null;
		
		private float maxStability = 0f;
		[HideInInspector]
		public float stability;
		private float maxDecStabilityPerSec = 0f;
		private float decStabilityPerSec = 0f;
		/// <summary>
		/// Seconds without stability hits before stability starts to drain.
		/// </summary>
		private float decStabilityDelay = 2.0f;
		
		private float add_SuperCombo;
		private float maxSuperCombo = 100f;
		private float superCombo;
		
		/// <summary>
		/// Per-type limits; Awake builds one Abnormal for each distinct type and ignores later
		/// duplicates. Each element must be non-null because Awake reads its Type.
		/// </summary>
		public AbnormalStatus[] abnormalStatus = new AbnormalStatus[4];

		private Dictionary<AbnormalType, Abnormal> abnormals = new Dictionary<AbnormalType, Abnormal>();

		protected HP hp = null;
		protected MoveController owner = null;

		public float MaxGroggy { get { return maxGroggy; } set { maxGroggy = value; } }
		public float NormalizeGroggy { get { return groggy / maxGroggy; } }
		public bool IsGroggy { get { return (null == affectGroggy ? false : true); } }
		public float MaxStability { get { return maxStability; } set { maxStability = value; } }
		public float NormalizeStability { get { return stability / maxStability; } }
		public float MaxDecStabilityPerSec { set { maxDecStabilityPerSec = value; } }
		public float NormalizeSuperCombo { get { return superCombo / maxSuperCombo; } }
		
		void Awake()
		{
			hp = GetComponent<HP>();
			owner = GetComponent<MoveController>();
			ClearSuperComboGauge();
			
			for (int i = 0, max = abnormalStatus.Length; i < max; ++i)
			{
				AbnormalStatus status = abnormalStatus[i];
				
				AbnormalType type = status.Type;
				if (false == abnormals.ContainsKey(type))
				{
					Abnormal abnormal = new Abnormal();
					if (null != abnormal)
					{
						abnormal.Init(owner, type, status.maxValue);
						abnormals.Add(type, abnormal);
					}
				}
			}
		}

		public void Reset()
		{
			EndGroggy();
			
			stability = 0f;
			// Fills the gauge in 30 seconds, about 3.33 per second.
			add_SuperCombo = maxSuperCombo / 30f;
			StopStabilityDec();
			
			var Enumerator = abnormals.Values.GetEnumerator();
			while (Enumerator.MoveNext())
			{
				Enumerator.Current.Reset();
			}
		}
		
		void Update()
		{
			if (null == owner || null == owner.CharacterAnimation)
				return;
			
			if (false == owner.HP.IsAlive)
				return;
			
			if (true == owner.IsSuperCombo())
				return;

			// The gauge grows even while knocked down, but stability only drains when the
			// character is not knocked down, untouchable, groggy or in an active explosion
			// abnormal.
			AddSuperComboGauge(add_SuperCombo * Time.deltaTime, false);
			
			if (owner.CharacterAnimation.IsKnockdown() || owner.CharacterAnimation.IsUntouchable())
				return;
			
			if (true == IsGroggy)
				return;
			
			if (true == IsAbnormalActivate(AbnormalType.Explosion))
				return;
			
			if (stability > 0f)
			{
				stability -= decStabilityPerSec * Time.deltaTime;
				
				if (stability <= 0f)
				{
					stability = 0f;
					StopStabilityDec();
				}
			}
		}
		
		/// <summary>
		/// Must be set before StartGroggy, which hands this data to the groggy affect.
		/// </summary>
		public void SetGroggyAffect(SDataAffect affect)
		{
			groggyAffectData = affect;
		}

		public Abnormal GetAbnormal(AbnormalType type)
		{
			Abnormal abnormal = null;
			abnormals.TryGetValue(type, out abnormal);
			
			return abnormal;
		}
		
		public bool IsAbnormalActivate(AbnormalType type)
		{
			Abnormal abnormal = GetAbnormal(type);
			if (null != abnormal && true == abnormal.IsActivate)
				return true;
			
			return false;
		}

		public void ShowAllBreakablePart()
		{
			if (false == IsGroggy)
				return;
			
			BreakablePart[] parts = GetComponentsInChildren<BreakablePart>();
			for (int i = 0, max = parts.Length; i < max; ++i)
			{
				// Parts get true for any team other than Player.
				parts[i].On(owner.TeamType != TeamType.Player ? true : false);
			}
		}

		/// <summary>
		/// Shows only the matching part and hides the rest; does nothing unless groggy.
		/// </summary>
		public void ShowBreakablePart(BodyParts part_type)
		{
			if (false == IsGroggy)
				return;
			
			BreakablePart[] parts = GetComponentsInChildren<BreakablePart>();
			for (int i = 0, max = parts.Length; i < max; ++i)
			{
				BreakablePart part = parts[i];
				
				if (part.part == part_type)
				{
					part.On(owner.TeamType != TeamType.Player ? true : false);
				}
				else
				{
					part.Off();
				}
			}
		}
		
		public BreakablePart GetBreakablePart(BodyParts part_type)
		{
			BreakablePart[] parts = GetComponentsInChildren<BreakablePart>();
			for (int i = 0, max = parts.Length; i < max; ++i)
			{
				BreakablePart part = parts[i];
				
				if (part.part == part_type)
				{
					return part;
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// Ignored while groggy; IsGroggy stays true until EndGroggy clears affectGroggy.
		/// </summary>
		public void StartGroggy(MoveController creator)
		{
			if (true == IsGroggy)
				return;
			
			Affect affect = new Affect_Groggy();
			if (null != affect)
			{
				affect.Init(creator, owner, ActionType.None, groggyAffectData, Vector3.zero, false);
				owner.AddAffect(affect);
				affectGroggy = affect;
				
				groggy = 0f;
			}
		}
		
		/// <summary>
		/// Returns the creator of the groggy affect, or null when not groggy, and hides every
		/// breakable part.
		/// </summary>
		public MoveController EndGroggy()
		{
			if (null == affectGroggy)
				return null;

			MoveController creator = affectGroggy.Creator;

			groggy = 0f;
			affectGroggy = null;

			BreakablePart[] parts = GetComponentsInChildren<BreakablePart>();
			for (int i = 0, max = parts.Length; i < max; ++i)
			{
				parts[i].Off();
			}
			
			return creator;
		}

		public void OnDamage(Affect_Damage affect)
		{
			if (null == owner || null == owner.CharacterAnimation)
				return;
			
			if (false == owner.HP.IsAlive)
				return;

			if (owner.IsNetPlayer())
				return;
			
			if (true == IsGroggy)
				return;
			
			// Evading a hit during an evade animation adds 20 to the gauge.
			if (true == affect.IsEvaded() && true == owner.CharacterAnimation.IsEvading())
			{
				AddSuperComboGauge(20f, true);
			}

			if (true == affect.IsGuarded())
			{
				int guard_level = affect.GetGuardLevel();
				
				// Guard level sets the gauge gain: 3 for 0 or less, 5 for 1, 7 for 2, 10 for 3 to
				// 9, and 15 above that.
				if (guard_level <= 0)
				{
					AddSuperComboGauge(3f, true);
				}
				else if (guard_level == 1)
				{
					AddSuperComboGauge(5f, true);
				}
				else if (guard_level == 2)
				{
					AddSuperComboGauge(7f, true);
				}
				else if (3 <= guard_level && guard_level <= 9)
				{
					AddSuperComboGauge(10f, true);
				}
				else
				{
					AddSuperComboGauge(15f, true);
				}
			}

			// Groggy
			if (maxGroggy > 0f)
			{
				// With maxGroggy 100 and hits of 60, the second hit brings groggy to 120 and
				// starts the groggy state; with maxGroggy 0 or less, nothing builds up.
				groggy += affect.GetGroggyDamage();
			}

			if (groggy > maxGroggy)
			{
				groggy = 0f;
				StartGroggy(affect.Creator);
			}
			else
			{
				// Abnormals only build when the hit did not start groggy and the owner is neither
				// in super combo nor knocked down.
				if (true == owner.IsSuperCombo() || true == owner.CharacterAnimation.IsKnockdown())
					return;

				// Abnormal
				var Enumerator = abnormals.Values.GetEnumerator();
				while (Enumerator.MoveNext())
				{
					Enumerator.Current.OnDamage(affect);
				}
			}
		}
		
		/// <summary>
		/// Adds stability damage and returns the affect's hit step once stability exceeds
		/// maxStability, or 0 otherwise. Every call that gets past the checks restarts the drain
		/// delay and changes state, so it is meant to run once per hit.
		/// </summary>
		public int GetHitStep(Affect_Damage affect)
		{
			if (null == owner || null == owner.CharacterAnimation)
				return 0;
			
			if (true == owner.IsSuperCombo() || true == owner.CharacterAnimation.IsKnockdown() || true == owner.CharacterAnimation.IsUntouchable())
				return 0;
			
			if (true == IsGroggy)
				return 0;
			
			if (true == IsAbnormalActivate(AbnormalType.Explosion))
				return 0;
			
			// Stability
			if (maxStability > 0f)
			{
				stability += affect.GetStabilityDamage();
			}
			
			StopStabilityDec();
			Invoke("StartStabilityDec", decStabilityDelay);
			
			if (stability > maxStability)
			{
				int hit_step = affect.GetHitStep();
				// After a reaction, stability falls back by step: 1 keeps 40%, 2 keeps 20% and 3
				// empties it, so maxStability 500 with step 1 leaves 200. Other steps leave
				// stability above the maximum.
				switch (hit_step)
				{
					case 1:
						stability = maxStability * 0.4f;
						break;
					case 2:
						stability = maxStability * 0.2f;
						break;
					case 3:
						stability = 0f;
						break;
				}
				
				// Network players still have stability reset but always get 0.
				if (!owner.IsNetPlayer())
				{
					return hit_step;
				}
			}
	
			return 0;
		}

		void StopStabilityDec()
		{
			if (IsInvoking("StartStabilityDec"))
			{
				CancelInvoke("StartStabilityDec");
			}
			
			decStabilityPerSec = 0f;
		}
		
		/// <summary>
		/// Draining starts only if stability remains, and Update stops it at 0.
		/// </summary>
		void StartStabilityDec()
		{
			if (stability <= 0f)
			{
				decStabilityPerSec = 0f;
				return;
			}
			decStabilityPerSec = maxDecStabilityPerSec;
		}
		
		public void OnDie()
		{
			var Enumerator = abnormals.Values.GetEnumerator();
			while (Enumerator.MoveNext())
			{
				Enumerator.Current.OnDie();
			}
		}

		/// <summary>
		/// A network player's gauge is never changed here; once the gauge is full, further adds are
		/// ignored and the owner is not notified.
		/// </summary>
		void AddSuperComboGauge(float add, bool is_add)
		{
			if (owner.IsNetPlayer())
				return;

			if (superCombo >= maxSuperCombo)
				return;

			superCombo += add;
			if (superCombo >= maxSuperCombo)
				superCombo = maxSuperCombo;
			
			owner.SetSuperComboGauge(NormalizeSuperCombo, is_add);
		}
		
		/// <summary>
		/// Sets the gauge from a fraction, so 0.5 gives 50 and values above 1 are capped at 100.
		/// </summary>
		public void SetSuperComboGauge(float normalize)
		{
			superCombo = maxSuperCombo * normalize;
			if (superCombo >= maxSuperCombo)
				superCombo = maxSuperCombo;
			
			owner.SetSuperComboGauge(NormalizeSuperCombo, false);
		}
		
		public void ClearSuperComboGauge()
		{
			superCombo = 0f;
			owner.SetSuperComboGauge(NormalizeSuperCombo, false);
		}
	}
}
