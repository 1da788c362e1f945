using UnityEngine;

namespace Ire
{
	/// <summary>
	/// 데미지 어펙트.
	/// 맞은 쪽의 회피/패리/방어를 먼저 판정하고, 공격자의 능력치로 물리(+속성) 데미지, 치명타,
	/// 스테빌리티/그로기/상태이상 데미지를 계산한 뒤 target.OnDamage(this) 로 넘긴다.
	/// HP, Status, Abnormal, HUD, AI 는 여기서 계산된 값을 읽는다.
	/// </summary>
	public class Affect_Damage : Affect
	{
		const int CRITICAL_RATE_BASE = 10000;	// 치명타 확률의 분모 (만분율)
		const float CRITICAL_POWER = 1.5f;			// 치명타 기본 배율
		const float BROKEN_GUARD_RATE = 0.5f;		// 방어가 뚫렸을 때 들어오는 데미지 비율
		const float GUARD_STAMINA = 50f;			// 방어에 성공할 때마다 깎이는 스태미너

		protected float physicalDamage;
		protected float stabilityDamage;
		protected float groggyDamage;
		protected float abnormalDamage;
		protected AbnormalType abnormalType = AbnormalType.None;

		protected bool critical;
		protected bool guarded;
		protected bool evaded;
		protected int guardLevel;

		public Affect_Damage() : base()
		{
		}

		override public void Init(MoveController creator, MoveController target, ActionType action_type, SDataAffect affect_data, Vector3 attack_dir, bool is_remote)
		{
			base.Init(creator, target, action_type, affect_data, attack_dir, is_remote);

			physicalDamage = 0f;
			stabilityDamage = 0f;
			groggyDamage = 0f;
			abnormalDamage = 0f;
			abnormalType = AbnormalType.None;

			critical = false;
			guarded = false;
			evaded = false;
			guardLevel = 0;
		}

		override protected void Act()
		{
			if (target == null || target.HP == null || target.HP.IsAlive == false)
				return;

			// 패리에 성공하면 공격은 무효가 되고, 공격자가 밀려납니다.
			if (TryParry())
				return;

			CheckDefense();
			CalculateDamage();
			ApplyDefense();

			target.OnDamage(this);
		}

		bool TryParry()
		{
			if (affectData == null || affectData.Parryable == false || creator == null)
				return false;

			if (target.TryParry(attackDir) == false)
				return false;

			return target.OnSuccessParry(creator);
		}

		// 회피, 방어, 치명타 판정
		protected void CheckDefense()
		{
			evaded = false;
			guarded = false;
			guardLevel = 0;
			critical = false;

			// 무적(회피 중) 이거나 건드릴 수 없는 상태면 회피
			if (target.HP.IsInvincible)
			{
				evaded = true;
			}
			else if (target.CharacterAnimation != null && (target.CharacterAnimation.IsEvading() || target.CharacterAnimation.IsUntouchable()))
			{
				evaded = true;
			}

			if (evaded)
				return;

			// 방어 - 방어 가능한 공격이고, 공격 방향을 바라보며 방어 중일 때
			if (affectData != null && affectData.Defensible)
			{
				int try_guard = target.TryGuard(attackDir);
				if (try_guard > 0)
				{
					guarded = true;

					// 방어 레벨이 공격의 방어 관통 레벨보다 높아야 막아냅니다.
					guardLevel = try_guard - affectData.GuardAttackLevel;

					if (guardLevel > 0)
					{
						target.ResumeStamina(GUARD_STAMINA);
					}
				}
			}

			// 치명타
			if (guarded == false && creator != null)
			{
				int critical_rate = creator.GetCriticalRate();
				if (critical_rate > 0 && Random.Range(0, CRITICAL_RATE_BASE) < critical_rate)
				{
					critical = true;
				}
			}
		}

		/// <summary>
		/// 공격자의 공격력/속성력과 대상의 방어력/속성 저항으로 데미지를 계산합니다.
		/// </summary>
		virtual protected void CalculateDamage()
		{
			physicalDamage = 0f;
			stabilityDamage = 0f;
			groggyDamage = 0f;
			abnormalDamage = 0f;
			abnormalType = AbnormalType.None;

			if (creator == null || affectData == null)
				return;

			// 물리 데미지 - 방어력은 공격력에 비례해서 깎습니다. (0 이 되지 않음)
			float attack = creator.GetAttackPower() * affectData.AttackRate * 0.0001f;
			float defense = Mathf.Max(0f, target.GetDefensePower() * affectData.DefenseRate * 0.0001f);
			float damage = (attack > 0f) ? (attack * attack) / (attack + defense) : 0f;

			// 속성 데미지 - 대상의 속성 저항(만분율)만큼 줄어듭니다.
			if (creator.ElementType != ElementType.None)
			{
				float element = creator.GetElementPower() * affectData.ElementRate * 0.0001f;
				float resist = Mathf.Clamp01(target.GetElementResist(creator.ElementType) * 0.0001f);
				damage += element * (1f - resist);
			}

			// 치명타
			if (critical)
			{
				damage *= CRITICAL_POWER;
			}

			// 광폭화 (HP 가 적을 때 공격력 증가)
			damage *= 1f + creator.GetBerserkerPower();

			physicalDamage = damage;

			// 스테빌리티 - 공격자의 타격력
			stabilityDamage = creator.GetForce() * affectData.Force * 0.0001f;

			// 상태 이상 - 공격자 무기의 상태 이상만 쌓입니다.
			abnormalType = creator.AbnormalType;
			if (abnormalType != AbnormalType.None)
			{
				float immune = Mathf.Clamp01(target.GetAbnormalImmune(abnormalType));
				abnormalDamage = creator.GetAbnormalPower() * affectData.AbnormalRate * 0.0001f * (1f - immune);
			}

			CalculateGroggy(physicalDamage);
		}

		// 회피, 방어 결과를 데미지에 반영합니다.
		protected void ApplyDefense()
		{
			if (evaded)
			{
				physicalDamage = 0f;
				stabilityDamage = 0f;
				groggyDamage = 0f;
				abnormalDamage = 0f;
			}
			else if (guarded)
			{
				if (guardLevel > 0)
				{
					// 막아냄
					physicalDamage = 0f;
					stabilityDamage = 0f;
					groggyDamage = 0f;
					abnormalDamage = 0f;
				}
				else
				{
					// 방어가 뚫림
					physicalDamage *= BROKEN_GUARD_RATE;
					stabilityDamage *= BROKEN_GUARD_RATE;
					groggyDamage *= BROKEN_GUARD_RATE;
					abnormalDamage *= BROKEN_GUARD_RATE;
				}
			}
		}

		// 그로기 수치는 실제로 들어간 데미지만큼 쌓입니다.
		protected void CalculateGroggy(float damage)
		{
			groggyDamage = Mathf.Max(0f, damage);
		}

		//---------------------------------------------------

		public float GetPhysicalDamage()
		{
			return physicalDamage;
		}

		public float GetStabilityDamage()
		{
			return stabilityDamage;
		}

		public float GetGroggyDamage()
		{
			return groggyDamage;
		}

		public float GetAbnormalDamage(AbnormalType type)
		{
			if (type == AbnormalType.None || type != abnormalType)
				return 0f;

			return abnormalDamage;
		}

		public bool IsCritical()
		{
			return critical;
		}

		public bool IsGuarded()
		{
			return guarded;
		}

		public bool IsEvaded()
		{
			return evaded;
		}

		// 0 이하 : 방어하지 않았거나 방어가 뚫림, 클수록 단단하게 막음
		public int GetGuardLevel()
		{
			return guardLevel;
		}

		public bool IsFatal()
		{
			return (affectData != null) ? affectData.Fatal : false;
		}

		public bool IsBigDamage()
		{
			if (critical)
				return true;

			return (affectData != null && affectData.NormalAttackLevel > 1);
		}

		// 스테빌리티가 무너졌을 때의 피격 단계 (1~3)
		public int GetHitStep()
		{
			return (affectData != null) ? affectData.Hitanistep : 0;
		}

		public DestructionType GetDestructionType()
		{
			return (affectData != null) ? affectData.DestructionType : DestructionType.Normal;
		}

		// 맞은 쪽에서 공격자를 향하는 방향
		virtual public Vector3 GetHitDirection()
		{
			Vector3 dir = -attackDir;
			dir.y = 0f;

			if (dir == Vector3.zero)
				return Vector3.zero;

			return dir.normalized;
		}

		//---------------------------------------------------

		override public void Stop()
		{
			if (GetObjectType() == (int)ObjectPoolType.Affect_Damage)
			{
				ObjectPool<Affect_Damage>.Instance.Free(this);
			}

			base.Stop();
		}
	}
}
