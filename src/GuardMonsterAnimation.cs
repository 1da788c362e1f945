/*
 * Animation for a monster with a guard stance. The stance float, 0 for normal and 1 for guard, is
 * bound to the animator's Stance parameter. Guard or Hold commands set it, Run clears it, and
 * ChangeStance flips it. IsGuarding is true in the GuardIdle or GuardRun state, or when stance is
 * guard and the character is neutral. Hit ignores guarded hits.
 */
using UnityEngine;

namespace Ire
{
	/// <summary>
	/// 방어 자세(Stance)를 가진 몬스터의 애니메이션.
	/// Guard/Hold 명령이면 방어 자세로 바꾸고, 방어 자세에서 앞쪽 공격을 막는다.
	/// </summary>
	public class GuardMonsterAnimation : CharacterAnimation
	{
		protected int guardIdle_State = Animator.StringToHash("Base Layer.GuardIdle");
		protected int guardRun_State = Animator.StringToHash("Base Layer.GuardRun");

		// 0 : 일반 자세, 1 : 방어 자세
		protected float stance = 0f;

		public override void Reset()
		{
			stance = 0f;

			base.Reset();
		}

		protected override void SetMecanim()
		{
			if (states == null)
				return;

			// Both checks must pass before the base mecanim setup and the stance binding are
			// added.
			if (!initMecanim)
				return;

			base.SetMecanim();

			// The lambda reads stance every time it runs, so later changes reach the Stance
			// parameter.
			states[() => { return stance; }] = "Stance";

			states["Base Layer.GuardIdle"].TransitionIn(Stop);
		}

		public override void SetCommand(Vector3 vel, Command cmd)
		{
			curSpeed = vel.magnitude;

			// Any other command leaves the stance unchanged.
			switch (cmd)
			{
				case Command.Guard:
				case Command.Hold:
					stance = 1f;
					break;

				case Command.Run:
					stance = 0f;
					break;
			}

			curCommand = cmd;
		}

		public override void ChangeStance()
		{
			// With the 0.5 threshold, any value above it counts as guard and flips to normal.
			stance = (stance > 0.5f) ? 0f : 1f;
		}

		public override bool IsGuarding()
		{
			if (animator == null)
				return false;

			int state = animator.GetCurrentAnimatorStateInfo(0).fullPathHash;
			if (state == guardIdle_State || state == guardRun_State)
				return true;

			return stance > 0.5f && IsNeutral();
		}

		public override void Hit(Affect_Damage affect, int hit_step, bool back_attack)
		{
			if (!owner.HP.IsAlive)
				return;

			int ani_state = 0;
			// Back attacks and explosions are checked before IsGuarded, so they play their
			// reaction even on a guarded hit.
			if (back_attack)
			{
				ani_state = backHit_State;
			}
			else if (affect.GetAffectType() == AffectType.Explosion)
			{
				ani_state = explode_State;
			}
			else if (affect.IsGuarded())
			{
				// 막아낸 공격에는 반응하지 않습니다.
				return;
			}
			else
			{
				switch (hit_step)
				{
					case 1: ani_state = hit1_State; break;
					case 2: ani_state = hit2_State; break;
					case 3: ani_state = hit3_State; break;
					// Hit steps outside 1 to 3 play no reaction.
					default: return;
				}
			}

			// A hit reaction already playing in that state is not restarted.
			if (IsHitting(ani_state))
				return;

			ClearAll();

			animator.Play(ani_state, 0, 0f);
		}
	}
}
