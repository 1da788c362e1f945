/*
 * Applies a skill's Ability stats to a target by adding them to the target's totals, then later
 * subtracting the same values, plus an optional particle effect. Init must precede Apply. Each
 * Stop subtracts again, so it balances exactly one Apply.
 */
using UnityEngine;
using BMNet;

namespace Ire {
public class Buff {
	protected MoveController creator;
	protected MoveController target;
	protected SDataSkill		skillData;
	protected GameObject effect;

	public Buff() {
	}
	public MoveController Creator {
		get {
			return creator;
		}
	}
	// 버프 초기화
	public void Init( MoveController creator, MoveController target,SDataSkill skill_data)
	{
		this.creator = creator;
		this.target = target;
		skillData = skill_data;
	}
	// 버프 적용
	public void Apply() {
		target.Ability.Add( skillData.Ability );
	}
	// 버프 파티클 효과
	public void ShowEffect() {
		effect = skillData.ShowParticleEffect(target);
	}
	public void Stop() {
		target.Ability.Remove( skillData.Ability );
		// Effects carrying an ObjectDestructor are only unparented from the target; others are
		// returned with Pools.Despawn.
		if ( effect != null ) {
			ObjectDestructor od = effect.GetComponent<ObjectDestructor>();
			if ( od != null ) {
				effect.transform.parent = null;
			}
			else {
				Pools.Despawn(effect);
			}
			effect = null;
		}
	}

	public SkillType GetSkllType() {
		return skillData.Type;
	}
}

} // namespace Ire
