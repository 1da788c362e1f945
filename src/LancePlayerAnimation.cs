/*
 * Runs the lance player's Animator behaviour on top of PlayerAnimation and adds a guard stance
 * held in two fields: a target (stanceTo) and a smoothed value (curStanceTo) returned by the
 * "Stance" entry of the states table. SetMecanim and SetAttackCombo attach callbacks to animator
 * states: clears on entry, command windows, AI command points, combo points and QuickEvade
 * polling. Guard is toggled through SetCommand and StanceTo, and the Change_Stance entry callback
 * snaps both values to 1. Only while curStanceTo equals exactly 1 do skills become a
 * charge-then-fire sequence, evades play the Guard_ step states, and guard and relax queries
 * report guard values. A player's evade is reserved and then carried out by QuickEvade from a
 * state's After callback.
 */
using UnityEngine;
using System;
using BMNet;

namespace Ire
{
	public class LancePlayerAnimation : PlayerAnimation
	{
		/// <summary>
		/// Target stance: 0 is normal, 1 is guard. The Stance lambda eases curStanceTo toward it
		/// each time it is evaluated.
		/// </summary>
		private float stanceTo = 0;
		/// <summary>
		/// Smoothed stance value. Guard checks test curStanceTo == 1 or &lt; 1, so guard behaviour
		/// only starts once this value is exactly 1.
		/// </summary>
		private float curStanceTo = 0;

		/// <summary>
		/// Full-path hashes, compared with AnimatorStateInfo.fullPathHash and passed to
		/// Animator.Play. Each string must match the controller path exactly, or the compare never
		/// matches and Play finds no state.
		/// </summary>
		protected int guardCharge_State 	= 	Animator.StringToHash("Base Layer.Guard_Charge");
		protected int guardSkill1_State 	= 	Animator.StringToHash("Base Layer.Guard_Skill1");
		protected int guardSkill2_State 	= 	Animator.StringToHash("Base Layer.Guard_Skill2");
		protected int guardSkill3_State 	= 	Animator.StringToHash("Base Layer.Guard_Skill3");

		/// <summary>
		/// Step states that QuickEvade plays while curStanceTo is below 1.
		/// </summary>
		private int normal_ForwardStep_State	=	Animator.StringToHash("Base Layer.Evade.Normal_ForwardStep");
		private int normal_BackStep_State		=	Animator.StringToHash("Base Layer.Evade.Normal_BackStep");
		private int normal_LeftStep_State		=	Animator.StringToHash("Base Layer.Evade.Normal_LeftStep");
		private int normal_RightStep_State		=	Animator.StringToHash("Base Layer.Evade.Normal_RightStep");

		/// <summary>
		/// Step states used in full guard. IsGuarding and IsEvading also both count them.
		/// </summary>
		private int guard_ForwardStep_State		=	Animator.StringToHash("Base Layer.Evade.Guard_ForwardStep");
		private int guard_BackStep_State		=	Animator.StringToHash("Base Layer.Evade.Guard_BackStep");
		private int guard_LeftStep_State		=	Animator.StringToHash("Base Layer.Evade.Guard_LeftStep");
		private int guard_RightStep_State		=	Animator.StringToHash("Base Layer.Evade.Guard_RightStep");

		//////////////////////////////////////////////////////////////////////////
		// 초기화
		protected override void Awake()
		{
			// Set before base.Awake so the base initialization already sees the Lance item type.
			itemType = ItemType.Lance;
			base.Awake();
		}

		protected override void SetMecanim()
		{
			// With no states table, or before initMecanim is set, no callbacks are registered at
			// all.
			if(null == states)
				return;
			
			if(false == initMecanim)
				return;

			////////////////////////////////////////////////////////////////////
			base.SetMecanim();

			// Snapping once within 0.01 lets the exact compares against 0 and 1 hold. For example,
			// curStanceTo 0.9, stanceTo 0 and deltaTime 0.016 give t = 0.16, so the next value is
			// 0.9 - 0.9*0.16 = 0.756.
			states["Stance"] = ()=>{
				if(Mathf.Abs(curStanceTo-stanceTo) < 0.01f)
				{
					curStanceTo = stanceTo;
				}
				else
				{
					curStanceTo = Mathf.Lerp(curStanceTo, stanceTo, Time.deltaTime*10);
				}
				return curStanceTo;
				};

			// Entering Change_Stance sets target and current both to 1, so guard takes effect at
			// once with no blend.
			states["Base Layer.Change_Stance"].TransitionIn(()=>{
				stanceTo = 1;
				curStanceTo = 1;
					});

			// ClearAll runs on entry, StartCharge runs at the 0.1 mark, and AddCharge runs when
			// the state is left. Together these handle the charge count that FireSkill reads.
			states["Base Layer.Guard_Charge"].TransitionIn(ClearAll)
				.At(0.1f, ()=>{ StartCharge(); })
				.TransitionOut(AddCharge);

			states["Base Layer.Guard_Skill1"].TransitionIn(ClearAll);
			states["Base Layer.Guard_Skill2"].TransitionIn(ClearAll);
			states["Base Layer.Guard_Skill3"].TransitionIn(ClearAll);
			states["Base Layer.Change_Stance"].TransitionIn(ClearAll);
			// From each After point on, QuickEvade is polled, so a reserved evade can cut the rest
			// of the animation short.
			states["Base Layer.Back_Release"].Start(SetCmdDirection)
				.TransitionIn(OnAnimatorTransitionIn)
				.After(0.6f, QuickEvade);

			states["Base Layer.Hit.Hit1"].Start(SetCmdDirection).TransitionIn(ClearAll).After(0.6f, QuickEvade);
			states["Base Layer.Hit.Hit2"].Start(SetCmdDirection).TransitionIn(ClearAll).After(0.7f, QuickEvade);
			states["Base Layer.Hit.Hit3"].Start(SetCmdDirection).TransitionIn(ClearAll).After(0.7f, QuickEvade);
			states["Base Layer.Hit.Explode"].Start(SetCmdDirection).TransitionIn(ClearAll).After(0.7f, QuickEvade);
			// The multi-name indexer applies the same chain to all four step states. 0.2 to 0.7 is
			// their command window.
			states["Base Layer.Evade.Normal_ForwardStep", 
					"Base Layer.Evade.Normal_BackStep", 
					"Base Layer.Evade.Normal_LeftStep", 
					"Base Layer.Evade.Normal_RightStep"].Start(SetCmdDirection).TransitionIn(ClearAll)
					.At(0.2f, StartCommand).At(0.7f, EndCommand)
					.After(0.7f, QuickEvade);
			states["Base Layer.Evade.Guard_ForwardStep", 
					"Base Layer.Evade.Guard_BackStep", 
					"Base Layer.Evade.Guard_LeftStep",
					"Base Layer.Evade.Guard_RightStep"].Start(SetCmdDirection).TransitionIn(ClearAll)
					.At(0.2f, StartCommand).At(0.7f, EndCommand)
					.After(0.7f, QuickEvade);
			states["Base Layer.Attack.Evade_Attack"].Start(SetCmdDirection).TransitionIn(OnAnimatorTransitionIn)
					.At(0.2f, StartCommand).At(0.75f, EndCommand);
			states["Base Layer.Attack.Normal_Pierce_001"].Start(SetCmdDirection).TransitionIn(OnAnimatorTransitionIn)
					.At(0.2f, StartCommand).At(0.6f, EndCommand).After(0.2f, QuickEvade);
			states["Base Layer.Attack.Normal_Pierce_002"].Start(SetCmdDirection).TransitionIn(OnAnimatorTransitionIn)
					.At(0.2f, StartCommand).At(0.6f, EndCommand).After(0.2f, QuickEvade);
			states["Base Layer.Attack.Normal_Pierce_003"].Start(SetCmdDirection).TransitionIn(ClearAll).After(0.2f, QuickEvade);
			states["Base Layer.Attack.Normal_Pierce_004"].Start(SetCmdDirection).TransitionIn(ClearAll).After(0.6f, QuickEvade);
			states["Base Layer.Attack.Normal_Pierce_005"].Start(SetCmdDirection).TransitionIn(ClearAll).After(0.2f, QuickEvade);
			states["Base Layer.Attack.Normal_Shield_001"].Start(SetCmdDirection).TransitionIn(ClearAll).After(0.2f, QuickEvade);
			states["Base Layer.Attack.Normal_Shield_002"].Start(SetCmdDirection).TransitionIn(OnAnimatorTransitionIn)
					.At(0.2f, StartCommand).At(0.6f, EndCommand).After(0.2f, QuickEvade);
			states["Base Layer.Attack.Normal_Shield_003"].Start(SetCmdDirection).TransitionIn(OnAnimatorTransitionIn)
					.At(0.2f, StartCommand).At(0.6f, EndCommand).After(0.2f, QuickEvade);
			states["Base Layer.Attack.Guard_Pierce_001"].Start(SetCmdDirection).TransitionIn(OnAnimatorTransitionIn)
					.At(0.2f, StartCommand).At(0.6f, EndCommand).After(0.2f, QuickEvade);
			states["Base Layer.Attack.Guard_Pierce_002"].Start(SetCmdDirection).TransitionIn(OnAnimatorTransitionIn)
					.At(0.2f, StartCommand).At(0.5f, EndCommand).After(0.2f, QuickEvade);
			states["Base Layer.Attack.Guard_Pierce_004"].Start(SetCmdDirection).TransitionIn(ClearAll).After(0.2f, QuickEvade);
			states["Base Layer.Attack.Guard_Shield_001"].Start(SetCmdDirection).TransitionIn(OnAnimatorTransitionIn)
					.At(0.2f, StartCommand).At(0.6f, EndCommand).After(0.2f, QuickEvade);
			states["Base Layer.Attack.Guard_Pierce_003"].Start(SetCmdDirection).TransitionIn(ClearAll).After(0.2f, QuickEvade);
			states["Base Layer.Skill1"].TransitionIn(OnAnimatorTransitionIn).After(0.5f, QuickEvade);
			states["Base Layer.Skill2"].TransitionIn(OnAnimatorTransitionIn).After(0.6f, QuickEvade);
			states["Base Layer.Skill3"].TransitionIn(OnAnimatorTransitionIn).After(0.7f, QuickEvade);


			{
				// AI command points. These states get QuickEvade at After(0.7) again, but for AI
				// QuickEvade only drops the reservation.
				states["Base Layer.Evade.Normal_ForwardStep"].At(0.5f, ApplyAICommand).After(0.7f, QuickEvade);
				states["Base Layer.Evade.Normal_BackStep"].At(0.5f, ApplyAICommand).After(0.7f, QuickEvade);
				states["Base Layer.Evade.Normal_LeftStep"].At(0.5f, ApplyAICommand).After(0.7f, QuickEvade);
				states["Base Layer.Evade.Normal_RightStep"].At(0.5f, ApplyAICommand).After(0.7f, QuickEvade);
				states["Base Layer.Attack.Evade_Attack"].At(0.55f, ApplyAICommand).After(0.7f, QuickEvade);

				states["Base Layer.Attack.Normal_Shield_002"].At(0.3f, ApplyAICommand);
				states["Base Layer.Attack.Normal_Shield_003"].At(0.3f, ApplyAICommand);
				states["Base Layer.Attack.Normal_Pierce_004"].At(0.3f, ApplyAICommand);
				states["Base Layer.Attack.Normal_Pierce_005"].At(0.3f, ApplyAICommand);
				states["Base Layer.Attack.Normal_Pierce_001"].At(0.3f, ApplyAICommand);
				states["Base Layer.Attack.Normal_Shield_001"].At(0.3f, ApplyAICommand);
				states["Base Layer.Attack.Normal_Pierce_002"].At(0.3f, ApplyAICommand);
				states["Base Layer.Attack.Normal_Pierce_003"].At(0.3f, ApplyAICommand);

				states["Base Layer.Attack.Guard_Pierce_001"].At(0.3f, ApplyAICommand);
				states["Base Layer.Attack.Guard_Pierce_002"].At(0.3f, ApplyAICommand);
				states["Base Layer.Attack.Guard_Pierce_004"].At(0.3f, ApplyAICommand);
				states["Base Layer.Attack.Guard_Shield_001"].At(0.3f, ApplyAICommand);
				states["Base Layer.Attack.Guard_Pierce_003"].At(0.3f, ApplyAICommand);

				states["Base Layer.Skill1"].At(0.3f, ApplyAICommand);
				states["Base Layer.Skill2"].At(0.3f, ApplyAICommand);
				states["Base Layer.Skill3"].At(0.3f, ApplyAICommand);

				states["Base Layer.Change_Stance"].At(0.5f, ApplyAICommand);
			}
		}

		/// <summary>
		/// Pierce chain on Attack1: 001 starts it, 002 continues it, and 003, 004 or 005 ends it.
		/// Shield chain on Attack2: 002 starts, 003 continues, 001 ends. Each ending state also
		/// clears the combo when it is left.
		/// </summary>
		protected override void SetAttackCombo()
		{
			////////////////////////////////////////////////////////////////////
			// 콤보 SetCombo는 공격 애니메이션 100% 재생이 확인된 내에서만 설정 가능
			states["Base Layer.Attack.Normal_Pierce_001"]
				.At(0.2f, ()=>{ 
					StartCombo(Command.Attack1);
				});

			states["Base Layer.Attack.Normal_Pierce_002"]
				.At(0.2f, ()=>{ 
					MidCombo(Command.Attack1);
				});

			states["Base Layer.Attack.Normal_Pierce_004"]
				.At(0.2f, ()=>{ 
					EndCombo(Command.Attack1);
				})
				.TransitionOut(ClearCombo);

			states["Base Layer.Attack.Normal_Shield_001"]
				.At(0.2f, ()=>{ 
					EndCombo(Command.Attack2);
				})
				.TransitionOut(ClearCombo);

			states["Base Layer.Attack.Normal_Shield_002"]
				.At(0.2f, ()=>{ 
					StartCombo(Command.Attack2);
				});

			states["Base Layer.Attack.Normal_Shield_003"]
				.At(0.2f, ()=>{ 
					MidCombo(Command.Attack2);
				});

			states["Base Layer.Attack.Normal_Pierce_005"]
				.At(0.2f, ()=>{ 
					EndCombo(Command.Attack1);
				})
				.TransitionOut(ClearCombo);

			states["Base Layer.Attack.Normal_Pierce_003"]
				.At(0.2f, ()=>{ 
					EndCombo(Command.Attack1);
				})
				.TransitionOut(ClearCombo);
		}

		/// <summary>
		/// Player-only movement while neutral. It does nothing under AI, while stiff, while a
		/// command is active, or when the animator is not neutral.
		/// </summary>
		protected override void UpdateNeutral()
		{
			if(true == useAI)
				return;
			
			if(0 < stiff)
				return;

			if(Command.None != curCommand)
				return;

			if(false == IsNeutral())
				return;

			UpdateForward();
			
			// With no input the speed eases down at rate deltaTime*20: from 1 with dt 0.016 it
			// falls to 0.68. Once at or below 0.1, Stop() is called, and the run blend is zeroed
			// at once.
			if(velocity == Vector3.zero)
			{
				if(0.1f < curSpeed)
				{
					curSpeed = Mathf.Lerp(curSpeed, 0, Time.deltaTime*20);
				}
				else
				{
					Stop();
				}

				runAniTo = Vector2.zero;
				curRunAni = Vector2.zero;
			}
			else if(curStanceTo < 1)
			{
				// Normal stance runs with RunTo(velocity, 1, 0.7). Full guard uses the smaller 0.7
				// and 0.5.
				RunTo(velocity, 1, 0.7f);
			}
			else
			{
				RunTo(velocity, 0.7f, 0.5f);
			}
			
			// StartCommand is called every neutral frame. When a reservation already holds a real
			// command, EndCommand follows right away.
			StartCommand();
			if(null != reservedCmd && Command.None != reservedCmd.command)
			{
				EndCommand();
			}
		}

		/// <summary>
		/// Called only from After callbacks, so it runs while an animation plays. For AI or a dead
		/// owner it drops the reservation. While a command is active or an evade is playing, it
		/// keeps the reservation untouched.
		/// </summary>
		private void QuickEvade()
		{
			if(true == useAI)
			{
				reservedCmd = null;
				return;
			}
			
			if(false == owner.HP.IsAlive)
			{
				reservedCmd = null;
				return;
			}

			if(Command.None != curCommand)
				return;
			
			if(IsEvading())
				return;
			
			// With no reservation it only creates an empty ReservedCmd and returns. An evade is
			// carried out only on a later call, once the command is Evade.
			if(null == reservedCmd)
			{
				reservedCmd = new ReservedCmd();
				return;
			}
			
			if( Command.Evade == reservedCmd.command )
			{
				// EvadeTo sets curCommand to one of the four steps. If stamina is short it returns
				// early, curCommand stays None, no case below matches and nothing plays, but the
				// reservation is still cleared.
				EvadeTo(reservedCmd.direction);
				
				if(curStanceTo < 1)
				{
					switch(curCommand)
					{
					case Command.ForwardStep:
						// Layer 0, normalized time 0, so the step always restarts from its first
						// frame.
						animator.Play(normal_ForwardStep_State, 0, 0.0f);
						break;
					case Command.BackStep:
						animator.Play(normal_BackStep_State, 0, 0.0f);
						break;
					case Command.LeftStep:
						animator.Play(normal_LeftStep_State, 0, 0.0f);
						break;
					case Command.RightStep:
						animator.Play(normal_RightStep_State, 0, 0.0f);
						break;
					}

				}
				else
				{
					switch(curCommand)
					{
					case Command.ForwardStep:
						animator.Play(guard_ForwardStep_State, 0, 0.0f);
						break;
					case Command.BackStep:
						animator.Play(guard_BackStep_State, 0, 0.0f);
						break;
					case Command.LeftStep:
						animator.Play(guard_LeftStep_State, 0, 0.0f);
						break;
					case Command.RightStep:
						animator.Play(guard_RightStep_State, 0, 0.0f);
						break;
					}
				}

				reservedCmd = null;
			}
		}

		/// <summary>
		/// Dead owners ignore commands. After the base handling, Evade only picks the step via
		/// EvadeTo here; this method plays no state itself.
		/// </summary>
		protected override void ApplyCommand(Vector3 direction, Command cmd)
		{
			if(false == owner.HP.IsAlive)
				return;
			
			base.ApplyCommand(direction, cmd);
			
			switch(cmd)
			{
			case Command.Evade:
				EvadeTo(direction);
				break;
			}
		}

		/// <summary>
		/// Skill start needs a living owner, a neutral animator, no skill already running and
		/// enough stamina.
		/// </summary>
		protected override void StartSkill()
		{
			if(false == owner.HP.IsAlive)
				return;
				
			if(false == IsNeutral())
				return;

			if(IsSkilling())
				return;

			if(false == owner.Stamina.IsEnough())
				return;
			
			if(curStanceTo < 1)
			{
				base.StartSkill();
			}
			else if(owner.StartSkillCoolTime(Command.Skill1))
			{
				SetChargeCount(-1);
				animator.Play(guardCharge_State, 0, 0.0f);
			}
		}

		/// <summary>
		/// Nothing fires with a charge count below 1, in either stance.
		/// </summary>
		protected override void FireSkill()
		{
			if(chargeCount < 1)
				return;
			
			{
				if(curStanceTo < 1)
				{
					base.FireSkill();
				}
				else
				{
					// Counts 1 to 3 map to Guard_Skill1 to 3. Any other count plays nothing, but
					// still reaches SetChargeCount(-1) and OnFireSkill.
					switch(chargeCount)
					{
					case 1:
						animator.Play(guardSkill1_State, 0, 0.0f);
						break;
					case 2:
						animator.Play(guardSkill2_State, 0, 0.0f);
						break;
					case 3:
						animator.Play(guardSkill3_State, 0, 0.0f);
						break;
					}

					SetChargeCount(-1);

					if(null != owner)
						owner.OnFireSkill();
				}
			}
		}

		/// <summary>
		/// Turns a world direction into one of four step commands, relative to the owner's facing
		/// on the horizontal plane. Each chosen case also zeroes cmdDirection.
		/// </summary>
		private void EvadeTo(Vector3 to)
		{
			if(false == owner.Stamina.IsEnough())
				return;
			
			Vector3 f = owner.CachedTransform.forward;
			f.y = 0;
			f.Normalize();
			
			
			Vector3 r = owner.CachedTransform.right;
			r.y = 0;
			r.Normalize();
			
			Vector3 dir = to;
			dir.y = 0;
			dir.Normalize();
			
			// No horizontal input, including a purely vertical one, defaults to a back step.
			if(Vector3.zero == dir)
			{
				cmdDirection = Vector3.zero;
				
				curCommand = Command.BackStep;
			}
			else
			{
				float dotF = Vector3.Dot(dir, f);
				float dotR = Vector3.Dot(dir, r);
				
				// For a horizontal unit direction, |dotF| <= 0.8 means |dotR| >= 0.6, above the
				// 0.2 side threshold, so a side step is always picked. At 45 degrees between
				// forward and right, dotF = 0.707, which is not above 0.8, and dotR = 0.707 > 0.2,
				// so the result is RightStep.
				const float threshold = 0.8f;
				
				const float rThreshold = 1-threshold;
				if(dotF > threshold)
				{
					cmdDirection = Vector3.zero;
					
					curCommand = Command.ForwardStep;
				}
				else if(dotF < -threshold)
				{
					cmdDirection = Vector3.zero;
					
					curCommand = Command.BackStep;
				}
				else if(dotR < -rThreshold)
				{
					cmdDirection = Vector3.zero;
					
					curCommand = Command.LeftStep;
				}
				else if(dotR > rThreshold)
				{
					cmdDirection = Vector3.zero;
					
					curCommand = Command.RightStep;
				}
			}
		}

		//////////////////////////////////////////////////////////////////////////
		// 상태 체크
		public override bool IsGuarding()
		{
			// Guard counts only at exactly 1: in idle, run or defense0, or during a guard step.
			// While easing out from 0.9 it is already false.
			if(curStanceTo == 1)
			{
				AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
				if(stateInfo.fullPathHash == idle_State
					|| stateInfo.fullPathHash == run_State
					|| stateInfo.fullPathHash == defense0_State)
				{
					return true;
				}
				else if(false
						|| stateInfo.fullPathHash == guard_ForwardStep_State
						|| stateInfo.fullPathHash == guard_BackStep_State
						|| stateInfo.fullPathHash == guard_LeftStep_State
						|| stateInfo.fullPathHash == guard_RightStep_State
					)
				{
					return true;
				}
			}
			
			return false;
		}

		/// <summary>
		/// Both step sets count as evading, on top of whatever the base reports. QuickEvade uses
		/// this to avoid starting a second evade.
		/// </summary>
		public override bool IsEvading()
		{
			AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
			if(	stateInfo.fullPathHash == normal_ForwardStep_State ||
				stateInfo.fullPathHash == normal_BackStep_State ||
				stateInfo.fullPathHash == normal_LeftStep_State ||
				stateInfo.fullPathHash == normal_RightStep_State )
			{
				return true;
			}
			
			else if(false
					|| stateInfo.fullPathHash == guard_ForwardStep_State
					|| stateInfo.fullPathHash == guard_BackStep_State
					|| stateInfo.fullPathHash == guard_LeftStep_State
					|| stateInfo.fullPathHash == guard_RightStep_State)
			{
				return true;
			}

			return base.IsEvading();
		}

		/// <summary>
		/// The guard charge and guard skill states count as skilling, so StartSkill refuses while
		/// charging or firing.
		/// </summary>
		protected override bool IsSkilling()
		{
			AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
			if(stateInfo.fullPathHash == guardSkill1_State
				|| stateInfo.fullPathHash == guardSkill2_State
				|| stateInfo.fullPathHash == guardSkill3_State
				|| stateInfo.fullPathHash == guardCharge_State)
			{
				return true;
			}

			return base.IsSkilling();
		}

		/// <summary>
		/// For the player, Evade is only reserved and waits for QuickEvade, and Guard toggles the
		/// stance. Under AI every command, Guard and Evade included, goes to the base.
		/// </summary>
		public override void SetCommand(Vector3 vel, Command cmd)
		{
			if(false == useAI)
			{
				switch(cmd)
				{
				case Command.Evade:
					ReserveCommand(vel, cmd);
					break;
				case Command.Guard:
					StanceTo(vel);
					break;
				default:
					base.SetCommand(vel, cmd);
					break;
				}
			}
			else
			{
				base.SetCommand(vel, cmd);
			}
		}

		/// <summary>
		/// The dir argument is unused. Entering guard only sets curCommand to Guard, and stanceTo
		/// becomes 1 only through the Change_Stance entry callback. Leaving sets the target to 0
		/// and the current value to 0.9, below 1, so guard checks fail at once while the Stance
		/// lambda eases the value down.
		/// </summary>
		protected void StanceTo(Vector3 dir)
		{
			if(false == owner.HP.IsAlive)
				return;

			if(false == IsNeutral())
				return;

			if(0 == stanceTo)
			{
				curCommand = Command.Guard;
			}
			else
			{
				stanceTo = 0;
				curStanceTo = 0.9f;
			}
		}
		
		public override void Die()
		{
			base.Die();
			// Reset after the base death handling, so a revived player starts in normal stance.
			stanceTo = 0;
			curStanceTo = 0;
		}
		
		/// <summary>
		/// Returns 0.7 in full-guard idle or run. Every other case uses the base value.
		/// </summary>
		public override float GetRelax()
		{
			AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
			if(curStanceTo == 1)
			{
				if(stateInfo.fullPathHash == idle_State
					|| stateInfo.fullPathHash == run_State)
				{
					return 0.7f;
				}
			}
			return base.GetRelax();
		}
		
		/// <summary>
		/// AI and dead owners only clear the combo. Otherwise the owner gets the combo along with a
		/// flag that is true only in full guard.
		/// </summary>
		protected override void SetCombo(ComboType combo_type, Command cmd)
		{
			if(true == useAI)
			{
				ClearCombo();
			}
			else if(false == owner.HP.IsAlive)
			{
				ClearCombo();
			}
			else if(null != owner)
			{
				owner.SetCombo(combo_type, cmd, (curStanceTo == 1 ? true : false));
			}
		}
	}
}
