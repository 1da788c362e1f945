using UnityEngine;

namespace Ire
{
	/// <summary>
	/// 건틀렛 캐릭터 전용 에니메이션
	/// </summary>
	public class GauntletPlayerAnimation : PlayerAnimation
	{
		//
		// 건틀렛 캐릭터 전용 변수
		//
		
		private int guardIdle_State = Animator.StringToHash("Base Layer.GuardIdle");
		/// <summary>
		/// These hashes are compared against fullPathHash, so renaming a state or sub-state machine
		/// in the Animator breaks every check that uses them.
		/// </summary>
		private int guardRun_State = Animator.StringToHash("Base Layer.GuardRun");
		private int forwardStep_State = Animator.StringToHash("Base Layer.Evade.ForwardStep");
		private int backStep_State = Animator.StringToHash("Base Layer.Evade.BackStep");

		/// <summary>
		/// 건틀렛 기본형태
		/// </summary>
		protected override void Awake()
		{
			// Must be set before base.Awake so the base setup sees the gauntlet item type.
			itemType = BMNet.ItemType.Gauntlet;
			base.Awake();
		}
		
		/// <summary>
		/// 에니메이션 초기화
		/// </summary>
		protected override void SetMecanim()
		{
			// behaviour asset 설정이 안된경우
			if (this.states == null) return;
			
			// mecanim 초기화값이 false인 경우
			if (!initMecanim) return;
			
			// Base states are set up first; the gauntlet hooks below are added on top. Both early
			// returns above also skip the base setup.
			base.SetMecanim ();
			
			//
			// 건틀렛 클래스 동작부
			//
			
			this.states["Base Layer.GuardIdle"]
				// in/out 설정
				.TransitionIn(Stop);
			
			this.states["Base Layer.GuardIdle", "Base Layer.GuardRun"]
				// update
				.Update(UpdateGuard);
			
			this.states["Base Layer.Back_Release"]
				// 시작
				.Start(SetCmdDirection)
				// in/out 설정
				.TransitionIn(OnAnimatorTransitionIn)
				// 전이 작업
				.After (0.6f, QuickEvade)
				;

			this.states["Base Layer.Hit.Hit1"]
				// 시작
				.Start(SetCmdDirection)
				// in/out 설정
				.TransitionIn(ClearAll)
				// 전이 작업
				.After (0.6f, QuickEvade)
				.After (0.8f, QuickGuard)

				;

			this.states["Base Layer.Hit.Hit2"]
				// 시작
				.Start(SetCmdDirection)
				// in/out 설정
				.TransitionIn(ClearAll)
				// 전이 작업
				.After (0.7f, QuickEvade)
				.After (0.8f, QuickGuard)

				;

			this.states["Base Layer.Hit.Hit3"]
				// 시작
				.Start(SetCmdDirection)
				// in/out 설정
				.TransitionIn(ClearAll)
				// 전이 작업
				.After (0.7f, QuickEvade)
				.After (0.8f, QuickGuard)

				;

			this.states["Base Layer.Hit.Explode"]
				// 시작
				.Start(SetCmdDirection)
				// in/out 설정
				.TransitionIn(ClearAll)
				// 전이 작업
				.After (0.7f, QuickEvade)
				.After (0.8f, QuickGuard)

				;

			this.states["Base Layer.Evade.ForwardStep"]
				// 시작
				.Start(SetCmdDirection)
				// in/out 설정
				.TransitionIn(ClearAll)
				// 전이 작업
				.At(0.2f, StartCommand)
				.At(0.55f, EndCommand)
				.After (0.665f, QuickEvade)
				.After (0.8f, QuickGuard)

				;
			
			this.states["Base Layer.Evade.BackStep"]
				// 시작
				.Start(SetCmdDirection)
				// in/out 설정
				.TransitionIn(ClearAll)
				// 전이 작업
				.At(0.2f, StartCommand)
				.At(0.65f, EndCommand)
				.After (0.765f, QuickEvade)
				.After (0.8f, QuickGuard)
				
				;

			this.states["Base Layer.Attack.Evade_Attack"]
				// 시작
				.Start(SetCmdDirection)
				// in/out 설정
				.TransitionIn(OnAnimatorTransitionIn)
				// 전이 작업
				.At(0.2f, StartCommand)
				.At(0.7f, EndCommand)
				.After (0.8f, QuickEvade)
				.After (0.8f, QuickGuard)

				;

			this.states["Base Layer.Attack.Right_Hook"]
				// 시작
				.Start(SetCmdDirection)
				// in/out 설정
				.TransitionIn(OnAnimatorTransitionIn)
				// 전이 작업
				.At(0.2f, StartCommand)
				.At(0.7f, EndCommand)
				.After (0.2f, QuickEvade)
				.After (0.8f, QuickGuard)

				;
			
			this.states["Base Layer.Attack.Left_BodyBlow"]
				// 시작
				.Start(SetCmdDirection)
				// in/out 설정
				.TransitionIn(OnAnimatorTransitionIn)
				// 전이 작업
				.At(0.2f, StartCommand)
				.At(0.7f, EndCommand)
				.After (0.2f, QuickEvade)
				.After (0.8f, QuickGuard)

				;
			
			this.states["Base Layer.Attack.Right_Straight"]
				// 시작
				.Start(SetCmdDirection)
				// in/out 설정
				.TransitionIn(ClearAll)
				// 전이 작업
				.After (0.2f, QuickEvade)
				.After (0.8f, QuickGuard)

				;

			this.states["Base Layer.Attack.Right_InstantImpact"]
				// 시작
				.Start(SetCmdDirection)
				// in/out 설정
				.TransitionIn(OnAnimatorTransitionIn)
				// 전이 작업
				.At(0.2f, StartCommand)
				.At(0.7f, EndCommand)
				.After (0.2f, QuickEvade)
				.After (0.8f, QuickGuard)

				;

			this.states["Base Layer.Attack.Right_BackSpinBlow"]
				// 시작
				.Start(SetCmdDirection)
				// in/out 설정
				.TransitionIn(OnAnimatorTransitionIn)
				// 전이 작업
				.At(0.2f, StartCommand)
				.At(0.7f, EndCommand)
				.After (0.2f, QuickEvade)
				.After (0.8f, QuickGuard)

				;

			this.states["Base Layer.Attack.Right_FinishUppercut"]
				// 시작
				.Start(SetCmdDirection)
				// in/out 설정
				.TransitionIn(ClearAll)
				// 전이 작업
				.After (0.2f, QuickEvade)
				.After (0.8f, QuickGuard)

				;
			
			this.states["Base Layer.Attack.Double_Impact"]
				// 시작
				.Start(SetCmdDirection)
				// in/out 설정
				.TransitionIn(ClearAll)
				// 전이 작업
				.After (0.2f, QuickEvade)
				.After (0.8f, QuickGuard)

				;
			
			this.states["Base Layer.Attack.Right_Impact"]
				// 시작
				.Start(SetCmdDirection)
				// in/out 설정
				.TransitionIn(OnAnimatorTransitionIn)
				// 전이 작업
				.At(0.2f, StartCommand)
				.At(0.7f, EndCommand)
				.After (0.2f, QuickEvade)
				.After (0.8f, QuickGuard)

				;
			
			this.states["Base Layer.Attack.Left_Impact"]
				// 시작
				.Start(SetCmdDirection)
				// in/out 설정
				.TransitionIn(OnAnimatorTransitionIn)
				// 전이 작업
				.At(0.2f, StartCommand)
				.At(0.7f, EndCommand)
				.After (0.2f, QuickEvade)
				.After (0.8f, QuickGuard)

				;

			this.states["Base Layer.Attack.Left_Compression"]
				// 시작
				.Start(SetCmdDirection)
				// in/out 설정
				.TransitionIn(ClearAll)
				// 전이 작업
				.After (0.2f, QuickEvade)
				.After (0.8f, QuickGuard)

				;
			
			this.states["Base Layer.Attack.Left_ShoulderCharge"]
				// 시작
				.Start(SetCmdDirection)
				// in/out 설정
				.TransitionIn(OnAnimatorTransitionIn)
				// 전이 작업
				.At(0.2f, StartCommand)
				.At(0.7f, EndCommand)
				.After (0.2f, QuickEvade)
				.After (0.8f, QuickGuard)

				;
			
			this.states["Base Layer.Attack.Left_InstantImpact"]
				// 시작
				.Start(SetCmdDirection)
				// in/out 설정
				.TransitionIn(OnAnimatorTransitionIn)
				// 전이 작업
				.At(0.2f, StartCommand)
				.At(0.7f, EndCommand)
				.After (0.2f, QuickEvade)
				.After (0.8f, QuickGuard)

				;
			
			this.states["Base Layer.Attack.Jump_Impact"]
				// 시작
				.Start(SetCmdDirection)
				// in/out 설정
				.TransitionIn(ClearAll)
				// 전이 작업
				.After (0.6f, QuickEvade)
				.After (0.8f, QuickGuard)

				;
			
			this.states["Base Layer.Attack.Ground_Impact"]
				// 시작
				.Start(SetCmdDirection)
				// in/out 설정
				.TransitionIn(ClearAll)
				// 전이 작업
				.After (0.2f, QuickEvade)
				.After (0.8f, QuickGuard)

				;

			this.states["Base Layer.Skill1"]
				// in/out 설정
				.TransitionIn(OnAnimatorTransitionIn)
				// 전이 작업
				.After (0.65f, QuickEvade)
				.After (0.8f, QuickGuard)

				;
			
			this.states["Base Layer.Skill2"]
				// in/out 설정
				.TransitionIn(OnAnimatorTransitionIn)
				// 전이 작업
				.After (0.72f, QuickEvade)
				.After (0.8f, QuickGuard)

				;
			
			this.states["Base Layer.Skill3"]
				// in/out 설정
				.TransitionIn(OnAnimatorTransitionIn)
				// 전이 작업
				.After (0.8f, QuickEvade)
				.After (0.8f, QuickGuard)

				;

			// The same states are indexed a second time to add the AI command hooks at their own
			// times. ForwardStep's hook shares 0.55 with its EndCommand.
			this.states["Base Layer.Evade.ForwardStep"]
				// 전이 작업
				.At(0.55f, ApplyAICommand);
			this.states["Base Layer.Evade.BackStep"]
				// 전이 작업
				.At(0.5f, ApplyAICommand);

			this.states["Base Layer.Attack.Evade_Attack"]
				// 전이 작업
				.At(0.55f, ApplyAICommand);

			this.states["Base Layer.Attack.Right_Hook"]
				// 전이 작업
				.At(0.5f, ApplyAICommand);
			this.states["Base Layer.Attack.Left_BodyBlow"]
				// 전이 작업
				.At(0.5f, ApplyAICommand);
			this.states["Base Layer.Attack.Right_Straight"]
				// 전이 작업
				.At(0.5f, ApplyAICommand);
			
			this.states["Base Layer.Attack.Right_InstantImpact"]
				// 전이 작업
				.At(0.5f, ApplyAICommand);
			
			this.states["Base Layer.Attack.Right_BackSpinBlow"]
				// 전이 작업
				.At(0.5f, ApplyAICommand);
			
			this.states["Base Layer.Attack.Right_FinishUppercut"]
				// 전이 작업
				.At(0.5f, ApplyAICommand);
			
			this.states["Base Layer.Attack.Double_Impact"]
				// 전이 작업
				.At(0.5f, ApplyAICommand);
			
			this.states["Base Layer.Attack.Right_Impact"]
				// 전이 작업
				.At(0.5f, ApplyAICommand);
			
			this.states["Base Layer.Attack.Left_Impact"]
				// 전이 작업
				.At(0.5f, ApplyAICommand);
			
			this.states["Base Layer.Attack.Left_Compression"]
				// 전이 작업
				.At(0.5f, ApplyAICommand);
			
			this.states["Base Layer.Attack.Left_ShoulderCharge"]
				// 전이 작업
				.At(0.5f, ApplyAICommand);
			
			this.states["Base Layer.Attack.Left_InstantImpact"]
				// 전이 작업
				.At(0.5f, ApplyAICommand);
			
			this.states["Base Layer.Attack.Jump_Impact"]
				// 전이 작업
				.At(0.5f, ApplyAICommand);
			
			this.states["Base Layer.Attack.Ground_Impact"]
				// 전이 작업
				.At(0.5f, ApplyAICommand);

			this.states["Base Layer.Skill1"]
				// 전이 작업
				.At(0.5f, ApplyAICommand);
			this.states["Base Layer.Skill2"]
				// 전이 작업
				.At(0.5f, ApplyAICommand);
			this.states["Base Layer.Skill3"]
				// 전이 작업
				.At(0.5f, ApplyAICommand);

		}

		/// <summary>
		/// 애니메이션 콤보
		/// </summary>
		protected override void SetAttackCombo()
		{
			// 전이작업 [오른손 공격: 우파이어웨이브]
			this.states["Base Layer.Attack.Right_Hook"]
				// 시작 시 전이
				.At(0.2f, () => { StartCombo(Command.Attack1); });
				
			// 전이작업 [왼손 공격: 레프트훅]
			this.states["Base Layer.Attack.Left_BodyBlow"]
				// 시작 시 전이
				.At(0.2f, () => { MidCombo(Command.Attack1); });
				
			// 전이작업 [오른손 공격: 레이지스트레이트]
			this.states["Base Layer.Attack.Right_Straight"]
				// 시작 시 전이
				.At(0.2f, () => { EndCombo(Command.Attack1); })
				// 종료 시 전이
				.TransitionOut(ClearCombo);

			// 전이작업 [오른손 공격: 퍼스트임팩트]
			this.states["Base Layer.Attack.Right_InstantImpact"]
				// 시작 시 전이
				.At(0.2f, () => { MidCombo(Command.Attack2); });

			// 전이작업 [오른손 공격: 라이트헤드훅]
			this.states["Base Layer.Attack.Right_BackSpinBlow"]
				// 시작 시 전이
				.At(0.2f, () => { MidCombo(Command.Attack1); });

			// 전이작업 [오른손 공격: 팝업블로우]
			this.states["Base Layer.Attack.Right_FinishUppercut"]
				// 시작 시 전이
				.At(0.2f, () => { EndCombo(Command.Attack1); })
				// 종료 시 전이
				.TransitionOut(ClearCombo);
							
			// 전이작업 [공격 후 공격: 이중강타]
			this.states["Base Layer.Attack.Jump_Impact"]
				// 시작 시 전이
				.At(0.2f, () => { EndCombo(Command.Attack2); })
				// 종료 시 전이
				.TransitionOut(ClearCombo);
			
			// 전이작업 [왼손 공격: 메테오프레스]
			this.states["Base Layer.Attack.Right_Impact"]
				// 시작 시 전이
				.At(0.2f, () => { StartCombo(Command.Attack2); });

			// 전이작업 [왼손 공격: 레이징블로우]
			this.states["Base Layer.Attack.Left_Impact"]
				// 시작 시 전이
				.At(0.2f, () => { MidCombo(Command.Attack2); });

			// 전이작업 [더블임팩트]
			this.states["Base Layer.Attack.Double_Impact"]
				// 시작 시 전이
				.At(0.2f, () => { EndCombo(Command.Attack2); })
				// 종료 시 전이
				.TransitionOut(ClearCombo);

			// 전이작업 [왼손 공격: 짬짜두 킥]
			this.states["Base Layer.Attack.Left_ShoulderCharge"]
				// 시작 시 전이
				.At(0.2f, () => { MidCombo(Command.Attack1); });
			
			// 전이작업 [왼손 공격: 블리자드임팩트]
			this.states["Base Layer.Attack.Left_InstantImpact"]
				// 시작 시 전이
				.At(0.2f, () => { MidCombo(Command.Attack2); });
			
			// 전이작업 [왼손 공격: 로킹블레이드]
			this.states["Base Layer.Attack.Left_Compression"]
				// 시작 시 전이
				.At(0.2f, () => { EndCombo(Command.Attack1); })
				// 종료 시 전이
				.TransitionOut(ClearCombo);

			// 전이작업 [왼손 공격: 파이널배시]
			this.states["Base Layer.Attack.Ground_Impact"]
				// 시작 시 전이
				.At(0.2f, () => { EndCombo(Command.Attack2); })
				// 종료 시 전이
				.TransitionOut(ClearCombo);
		}

		/// <summary>
		/// 가드상태일때 업데이트
		/// </summary>
		void UpdateGuard()
		{
			// ai라면 이 업데이트를 사용하지 않는다
			if (this.useAI) return;

			// A dead owner neither moves nor stops here, and the run blend values keep their last
			// state.
			if (owner.HP.IsAlive == false) return;

			UpdateForward();

			if (this.velocity == Vector3.zero)
			{
				if (curSpeed > 0.1f)
				{
					// Eases speed toward zero rather than cutting it. At 60 fps the factor is
					// about 0.33, so a speed of 1 drops to about 0.67 in one frame and Stop runs
					// once it falls to 0.1 or below.
					curSpeed = Mathf.Lerp(curSpeed, 0f, Time.deltaTime * 20f);
				}
				else
				{
					Stop ();
				}
				// Cleared every idle frame so the run blend does not resume from stale values when
				// input returns.
				runAniTo = Vector2.zero;
				curRunAni = Vector2.zero;
			}
			else
			{
				// 가드 상태로 느리게 이동한다
				RunTo(this.velocity, 0.3f, 0.3f);
			}
		}
		
		/// <summary>
		/// 즉시회피
		/// </summary>
		void QuickEvade()
		{
			if (this.useAI)
			{
				// AI and dead owners drop any pending reservation so it cannot fire later.
				reservedCmd = null;
				return;
			}

			if (owner.HP.IsAlive == false)
            {
                reservedCmd = null;
                return;
            }

			// Only fires when no command is active and no step state is playing, so a running
			// evade is never restarted from frame 0.
			if (curCommand != Command.None) return;
			if (IsEvading()) return;

			// The first call only creates an empty reservation. Only a reservation already holding
			// Evade (set through SetCommand) starts the evade here.
			if (this.reservedCmd == null)
			{
				this.reservedCmd = new CharacterAnimation.ReservedCmd();
			}
			else if (this.reservedCmd.command == Command.Evade)
			{
				// EvadeTo can return early on low stamina and leave curCommand at None. The switch
				// then plays nothing, but the reservation below is still cleared.
				this.EvadeTo(this.reservedCmd.direction);

				switch (curCommand)
				{
					case Command.ForwardStep:
					case Command.LeftStep:
					case Command.RightStep:
						// Left and right steps share the forward step clip; only BackStep has its
						// own. Play on layer 0 at normalized time 0 restarts the clip.
						animator.Play (forwardStep_State, 0, 0);
						break;
						
					case Command.BackStep:
						animator.Play (backStep_State, 0, 0);
						break;
				}
				
				this.reservedCmd = null;
			}
		}
		
		/// <summary>
		/// 즉시가드
		/// </summary>
		void QuickGuard()
		{
			if (this.useAI)
			{
				reservedCmd = null;
				return;
			}
			if (owner.HP.IsAlive == false)
            {
                reservedCmd = null;
                return;
            }
			
			if (curCommand != Command.None) return;
			if (IsGuarding()) return;
			
			if (this.reservedCmd == null)
			{
                this.reservedCmd = new CharacterAnimation.ReservedCmd();
            }
			else if (this.reservedCmd.command == Command.Guard)
			{
				this.GuardTo(this.reservedCmd.direction);

				// GuardTo changes nothing while layer 0 is mid-transition, yet guardIdle still
				// plays from the start and the reservation is dropped here.
				animator.Play (guardIdle_State, 0, 0);
				
				this.reservedCmd = null;
			}
		}

		/// <summary>
		/// 건틀렛 명령
		/// </summary>
		protected override void ApplyCommand(Vector3 direction, Command cmd)
		{
			// A dead owner's command is ignored before the base handler runs. Evade and guard are
			// applied only after base.ApplyCommand.
			if (owner.HP.IsAlive == false) return;

			base.ApplyCommand(direction, cmd);

			switch (cmd)
			{
				// 회피를 설정한다
				case Command.Evade:
					this.EvadeTo(direction);
					break;

				// 가드상태를 설정한다
				case Command.Guard:
					this.GuardTo(direction);
					break;
			}
		}
		
		/// <summary>
		/// 회피이동
		/// </summary>
		void EvadeTo(Vector3 to)
		{
			
			if (owner.Stamina.IsEnough() == false) return;

			Vector3 forward = owner.CachedTransform.forward;
			// Flattening before Normalize keeps the dot tests in the horizontal plane, so a tilted
			// transform does not shrink the values.
			forward.y = 0;
			forward.Normalize();

			Vector3 right = owner.CachedTransform.right;
			right.y = 0;
			right.Normalize();
			
			Vector3 direction = to;
			direction.y = 0;
			direction.Normalize();

			// 이동 벡터가 0이면 뒤로점프로 한다
			if (direction == Vector3.zero)
			{
				cmdDirection = direction;
				curCommand = Command.BackStep;
				return;
			}
			

			float dot = Vector3.Dot(direction, forward);
			float dot2 = Vector3.Dot(direction, right);
			
			float front = 0.8f;
			float side = 1f - front;
			
			// front 0.8 and side 0.2 are cosine limits. A flat input at 45° from forward gives dot
			// ≈ 0.71, which fails the front test, and dot2 ≈ ±0.71, which passes a side test.
			if (dot > front)
			{
				cmdDirection = direction;
			}
			else if (dot < -front)
			{
				cmdDirection = direction;
			}
			else if (dot2 < -side)
			{
				cmdDirection = direction;
			}
			else if (dot2 > side)
			{
				cmdDirection = direction;
			}
			
			// Any non-zero direction ends as ForwardStep, whatever the angle.
			curCommand = Command.ForwardStep;
		}

		/// <summary>
		/// 가드이동
		/// </summary>
		void GuardTo(Vector3 dir)
		{
			// 중간보간중인 경우 무시한다
			bool isInTrans = animator.IsInTransition(0);
			// Ignored while layer 0 is blending, so curCommand stays as it was.
			if (isInTrans) return;
			
			curCommand = Command.Guard;
		}
		
		/// <summary>
		/// 평상(기본)시 애니메이션 실행속도
		/// </summary>
		public override float GetRelax()
		{
			// 가드는 느리게 실행한다
			AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);

			// Full-path hashes must match the Animator's state paths exactly, including the layer
			// name.
			if (info.fullPathHash == guardIdle_State || info.fullPathHash == guardRun_State)
            {
                return 0.3f;
            }
			
			return base.GetRelax ();
		}
		
		/// <summary>
		/// 방어활성화시 참고용
		/// </summary>
		public override bool IsGuarding()
		{
			AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);

			if (info.fullPathHash == guardIdle_State || info.fullPathHash == guardRun_State)
            {
                return true;
            }
			else if (info.fullPathHash == defense0_State && curCommand == Command.Guard)
            {
                return true;
            }
			
			return false;
		}
		
		/// <summary>
		/// 회피활성화시 참고용
		/// </summary>
		public override bool IsEvading()
		{
			AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);

			// The gauntlet step states are checked first; anything else is left to the base check.
			if (info.fullPathHash == forwardStep_State || info.fullPathHash == backStep_State)
            {
                return true;
            }

			return base.IsEvading();
		}
		
		/// <summary>
		/// 커맨드를 설정한다
		/// </summary>
		public override void SetCommand(Vector3 vel, Command cmd)
		{
			// ai가 아니라면
			if (this.useAI == false)
			{
				// 레전드건틀렛에서는 리버스, 프로텍트가 없고 가드를 온오프 기능으로 전환함
				switch (cmd)
				{
					// 가드는 해제
					case Command.None:
					// Both labels compile only because Command.None is not the enum's zero value,
					// so a zero-valued command also drops the guard and then falls through to
					// base.SetCommand.
					case default(Command):
						if (curCommand == Command.Guard)
						{
							ClearCommand();
						}
						break;
						
					// 회피커맨드
					case Command.Evade:
						this.ReserveCommand(vel, cmd);
						// Evade and Guard return early and never reach base.SetCommand for a
						// player. AI input skips this switch entirely.
						return;
						
					// 방향키를 누르고있는채로 유지하는 동작
					case Command.Guard:
						
						// Velocity is refreshed on every Guard call, even while already guarding,
						// so UpdateGuard can steer the guard run. A new reservation is made only
						// when the guard is not yet active.
						this.velocity = vel;
						
						if (this.curCommand != Command.Guard)
						{
							this.ReserveCommand(vel, cmd);
						}
						return;
				}
			}
			
			base.SetCommand(vel, cmd);
		}
		
	}
}
