/*
 * A one-hit exploding barrel. Reset sets health to 1 and builds a fixed damage affect. SetAbility
 * copies element, abnormal type, level and stats from the monster row at monsterIndex. OnDie moves
 * it to the "dead" layer, plays the blast effect, and Explode applies the affect to every living
 * MoveController inside explosionRadius on the layers from GetHostileLayers. It then clears its
 * affects and starts decaying.
 */
using UnityEngine;

namespace Ire
{
	/// <summary>
	/// 폭발하는 드럼통. 맞아서 부서지면 주변의 모든 캐릭터(아군 포함)에게 폭발 데미지를 준다.
	/// </summary>
	public class BombController : MoveController
	{
		public int monsterIndex = 0;		// 공격력을 가져올 몬스터 데이터
		public float explosionRadius = 5f;	// 폭발 범위

		protected SDataAffect affectData = new SDataAffect();

		public override void Reset()
		{
			base.Reset();

			if (hp != null)
			{
				hp.maxHealth = 1f;
				hp.Reset();
			}

			affectData.Name = "Bomb";
			affectData.Type = AffectType.Damage;
			affectData.DestructionType = DestructionType.Blast;
			affectData.AttackRate = 10000;
			affectData.ElementRate = 10000;
			affectData.AbnormalRate = 10000;
			affectData.DefenseRate = 10000;
			affectData.NormalAttackLevel = 2;
			affectData.GuardAttackLevel = 1;
			affectData.Force = 10000;
			affectData.Hitanistep = 3;
			affectData.Defensible = false;
			affectData.NumDot = 1;
			affectData.EffectName = string.Empty;
			affectData.EffectDummyName = string.Empty;
		}

		protected override void SetAbility()
		{
			base.SetAbility();

			SDataMonster monster = SystemDataMgr.Instance.MonsterMgr.Find(monsterIndex);
			// If no monster row exists for monsterIndex, the abilities set by the base class stay
			// unchanged.
			if (monster != null)
			{
				elementType = monster.ElementType;
				abnormalType = monster.AbnormalType;
				level = monster.Level;

				ability.Init(monster.Ability);
			}
		}

		public override void OnDamage(Affect_Damage affect)
		{
			// Damage goes straight to hp, skipping the base class handling.
			if (hp != null)
			{
				hp.OnDamage(affect, false);
			}
		}

		public override void OnDie(Affect_Damage affect)
		{
			// The barrel moves to "dead" before exploding, and that layer is not in the hostile
			// mask, so the overlap cannot find the barrel itself; the target == this check also
			// guards against that.
			gameObject.layer = LayerMask.NameToLayer("dead");

			if (blastEffectPrefab != null)
			{
				CreateParticle(blastEffectPrefab, "Center", false);
			}

			Explode();

			// Affects are cleared only after Explode has used affectData and this object as the
			// attacker.
			ClearAllAffects();

			StartDecay();
		}

		// 폭발 범위 안의 캐릭터에게 데미지를 줍니다.
		void Explode()
		{
			Vector3 center = GetCenter();

			Collider[] cols = Physics.OverlapSphere(center, explosionRadius, GetHostileLayers());
			for (int i = 0, max = cols.Length; i < max; ++i)
			{
				MoveController target = cols[i].GetComponent<MoveController>();
				if (target == null || target == this)
					continue;

				if (target.HP == null || target.HP.IsAlive == false)
					continue;

				Vector3 attack_dir = target.CachedTransform.position - center;
				// The push direction is kept horizontal. A target standing exactly at the center
				// gets a zero vector, which is left as it is.
				attack_dir.y = 0f;
				if (attack_dir != Vector3.zero)
				{
					attack_dir.Normalize();
				}

				Affect_Damage damage = new Affect_Damage();
				// Each target gets its own Affect_Damage, and all of them share the one affectData
				// built in Reset.
				damage.Init(this, target, ActionType.Enclose, affectData, attack_dir, false);
				target.AddAffect(damage);
			}
		}

		// 편을 가리지 않습니다.
		public override int GetHostileLayers()
		{
			// Each term shifts 1 by a layer index and the results are ORed together; for example,
			// layers 8 and 9 give 256 | 512 = 768.
			return 1 << LayerMask.NameToLayer("player")
				| 1 << LayerMask.NameToLayer("nightmare")
				| 1 << LayerMask.NameToLayer("fallen")
				| 1 << LayerMask.NameToLayer("giant")
				| 1 << LayerMask.NameToLayer("fairy");
		}
	}
}
