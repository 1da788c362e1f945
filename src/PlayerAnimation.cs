/*
 * Drives a player character's animator from either manual input or an AI command queue, choosing
 * which state plays and how the body moves and turns. Manual input enters through SetCommand.
 * Movement updates velocity, and attacks are parked in reservedCmd until the per-frame neutral
 * handler registered in SetMecanim turns them into movement, rotation and attack commands. Skills
 * go through a charge loop whose count is reported to the owner and fed to the animator. Hit,
 * guard, fatal and part reactions play states directly by path hash. The query methods read the
 * current layer-0 state hash to report stiffened, untouchable, knockdown, falling or skilling.
 */
using UnityEngine;

namespace Ire
{
	public abstract class PlayerAnimation : CharacterAnimation
	{
		/// <summary>
		/// Holds an attack captured by SetCommand until UpdateNeutral applies it. Null means
		/// nothing is being collected, and ReserveCommand writes nothing while it is null.
		/// </summary>
		protected CharacterAnimation.ReservedCmd reservedCmd;

		// for skill
		protected int charge_State = Animator.StringToHash("Base Layer.Charge");
		/// <summary>
		/// These path hashes are compared with GetCurrentAnimatorStateInfo(0).fullPathHash, so each
		/// string must match the state's full path in the base layer exactly.
		/// </summary>
		protected int skill1_State = Animator.StringToHash("Base Layer.Skill1");
		protected int skill2_State = Animator.StringToHash("Base Layer.Skill2");
		protected int skill3_State = Animator.StringToHash("Base Layer.Skill3");

		// for fatal
		protected int partAttack_State = Animator.StringToHash("Base Layer.Part_Attack");
		protected int fatal1_State = Animator.StringToHash("Base Layer.StartFatal1");
		protected int fatal2_State = Animator.StringToHash("Base Layer.StartFatal2");
		protected int fatalHold1_State = Animator.StringToHash("Base Layer.Fatal_Hold1");
		protected int fatalHit1_State = Animator.StringToHash("Base Layer.Fatal_Hit1");
		protected int fatalHold2_State = Animator.StringToHash("Base Layer.Fatal_Hold2");
		protected int fatalHit2_State = Animator.StringToHash("Base Layer.Fatal_Hit2");
		protected int fatalAttack1_State = Animator.StringToHash("Base Layer.Fatal_Attack1");
		protected int fatalAttack2_State = Animator.StringToHash("Base Layer.Fatal_Attack2");

		// for revive
		protected int revive_State = Animator.StringToHash("Base Layer.Revive");

		// for falling
		protected int falling_State = Animator.StringToHash("Base Layer.Falling");
        
		// for gesture
		protected float gesture = -1.0f;
        
		// for defense
		protected int defense0_State = Animator.StringToHash("Base Layer.Defense.Defense0");
		/// <summary>
		/// Defense0 to Defense4 follow the guard level chosen in Hit. IsDefensing and IsStiffen
		/// compare against them.
		/// </summary>
		protected int defense1_State = Animator.StringToHash("Base Layer.Defense.Defense1");
		protected int defense2_State = Animator.StringToHash("Base Layer.Defense.Defense2");
		protected int defense3_State = Animator.StringToHash("Base Layer.Defense.Defense3");
		protected int defense4_State = Animator.StringToHash("Base Layer.Defense.Defense4");

		// for movement
		protected Vector3 velocity = Vector3.zero;
		/// <summary>
		/// Direction of the last attack request, saved so SetCmdDirection can turn the body to it
		/// later. A zero vector leaves facing unchanged.
		/// </summary>
		protected Vector3 cmdDirection = Vector3.zero;
		/// <summary>
		/// Seconds of hit stun left. Update counts it down to zero, and UpdateNeutral and
		/// SetCmdDirection do nothing while it is above zero.
		/// </summary>
		protected float stiff = 0.0f;

		// for charge
		protected int chargeCount = -1; // -1 is uncharged.

		// for ai
		protected bool useAI = false;

		/// <summary>
		/// Called at the end of SetMecanim so a subclass can register its attack-state handlers on
		/// the same states table.
		/// </summary>
		protected abstract void SetAttackCombo();

		/// <summary>
		/// Returns to manual play with no motion, charge or pending command. When
		/// GameCore.useCensored is set, the potion hash is swapped to the UsePortionKids state, the
		/// same state SetMecanim registers a handler for in that case.
		/// </summary>
		public override void Reset()
		{
			velocity = Vector3.zero;
			curSpeed = 0.0f;
            
			SetChargeCount(-1);
            
			base.Reset();
			reservedCmd = null;

			// for locomotion
			runAniTo = Vector2.zero;
			curRunAni = Vector2.zero;

			stiff = 0.0f;

			SetManualPlay();

			if(GameCore.useCensored)
			{
				usePortion_State = UnityEngine.Animator.StringToHash("Base Layer.UsePortionKids");
			}
		}

		/// <summary>
		/// Does nothing until the states table exists and initMecanim is set. Each lambda is paired
		/// with an animator parameter name, and each state path gets enter, update or exit
		/// handlers.
		/// </summary>
		protected override void SetMecanim()
		{
			if(states == null)
				return;

			if(!initMecanim)
				return;
            
			base.SetMecanim();

			// set mecanim array setter.
			states[() => { return gesture; }] = "Gesture";
			states[() => 
			{ 
				// Each read of the RunAniX and RunAniY getters advances their smoothing. The value
				// moves 2×deltaTime of the remaining gap toward runAniTo, about 3% per frame at 60
				// fps, and snaps to it once within 0.01.
				if(Mathf.Abs(curRunAni.x - runAniTo.x)< 0.01f)
					curRunAni.x = runAniTo.x;
				else
					curRunAni.x = Mathf.Lerp(curRunAni.x, runAniTo.x, Time.deltaTime * 2.0f);
		
				return curRunAni.x; 
			}] = "RunAniX";
			states[() => 
			{ 
				if(Mathf.Abs(curRunAni.y - runAniTo.y)< 0.01f)
					curRunAni.y = runAniTo.y;
				else
					curRunAni.y = Mathf.Lerp(curRunAni.y, runAniTo.y, Time.deltaTime * 2.0f);
		
				return curRunAni.y; 
			}] = "RunAniY";

			// for charge
			states[() => { return chargeCount; }] = "ChargeCount";

			// The Speed parameter reads curSpeed. MoveTo sets it to 1 when aiming and 2 otherwise,
			// and Stop sets it to 0.
			states[()=> { return curSpeed; }] = "Speed";

			// set animator state event handlers.
			states["Base Layer.Idle"].TransitionIn( OnNeutralIn );
			// UpdateNeutral runs on every update in Idle, Run or Gesture, so input is turned into
			// movement and attacks only from these states.
			states["Base Layer.Idle", "Base Layer.Run", "Base Layer.Gesture"].Update( UpdateNeutral );
			// Leaving Gesture resets the stored index, so the same gesture can be played again.
			states["Base Layer.Gesture"].TransitionOut( StopGesture );

			// for charge
			states["Base Layer.Charge"].TransitionIn( ClearAll ).At(0.1f, StartCharge ).TransitionOut( AddCharge );
			states["Base Layer.Skill1"].TransitionIn( ClearAll );
			states["Base Layer.Skill2"].TransitionIn( ClearAll );
			states["Base Layer.Skill3"].TransitionIn( ClearAll );

			// for potion
			if(GameCore.useCensored)
			{
				// Only the potion state matching GameCore.useCensored gets a handler, the same
				// choice Reset makes for usePortion_State.
				states["Base Layer.UsePortionKids"].TransitionIn(ClearAll);
			}
			else
			{
				states["Base Layer.UsePortion"].TransitionIn(ClearAll);
			}
			// for revive
			states["Base Layer.Revive"].TransitionIn( ClearAll );

			states["Base Layer.Fatal_Hold1", "Base Layer.Fatal_Hit1"].TransitionIn(ClearAll);
			states["Base Layer.Fatal_Hold2", "Base Layer.Fatal_Hit2"].TransitionIn(ClearAll);

			states["Base Layer.StartFatal1"].TransitionIn(ClearAll);
			// Fatal1 and Fatal2 chain a second enter handler that shows the head or chest
			// breakable part on the owner's status.
			states["Base Layer.Fatal1"].TransitionIn(ClearAll).TransitionIn( ShowHeadBrakablePart );
			states["Base Layer.StartFatal2"].TransitionIn(ClearAll);
			states["Base Layer.Fatal2"].TransitionIn(ClearAll).TransitionIn( ShowChestBreakablePart );

			states["Base Layer.Part_Attack"].TransitionIn(ClearAll);
			states["Base Layer.Fatal_Attack1"].TransitionIn(ClearAll);
			states["Base Layer.Fatal_Attack2"].TransitionIn(ClearAll);

			// for defense
			states["Base Layer.Defense.Defense0",
				"Base Layer.Defense.Defense1",
				"Base Layer.Defense.Defense2",
				"Base Layer.Defense.Defense3",
				"Base Layer.Defense.Defense4"].TransitionIn( OnAnimatorTransitionIn );

			// for attack.
			SetAttackCombo();
		}
        

		/// <summary>
		/// Counts hit stun down each frame, clamped at zero. Hit sets it to between 0.1 and 0.3
		/// seconds.
		/// </summary>
		void Update()
		{
			stiff = Mathf.Max(0.0f, stiff - Time.deltaTime);
		}

		/// <summary>
		/// Faces the movement direction, or the lock-on target when one exists (flattened to the
		/// ground plane). If both give zero, the current facing is kept.
		/// </summary>
		protected void UpdateForward()
		{
			// don't update rotation while attack.
			if(owner.IsBackAttacking || owner.IsPartAttacking)
				return;
            
			Vector3 forward = velocity;
            
			// update rotation with lock-on target.
			if(owner.TargetController != null)
			{
				forward = owner.TargetController.CachedTransform.position - owner.CachedTransform.position;	
				forward.y = 0.0f;
				forward.Normalize();
			}
            
			// if velocity is zero and export no actual forward.
			if(forward == Vector3.zero)
				forward = owner.CachedTransform.forward;

			// Above 140 degrees the body snaps to the new forward. Otherwise it blends by
			// 10×deltaTime, about 17% of the way per frame at 60 fps.
			float angle = Vector3.Angle(owner.CachedTransform.forward, forward);
            
			// turn at once on a wide angle, smoothly otherwise.
			if(angle > 140.0f)
				owner.CachedTransform.forward = forward;
			else
				owner.CachedTransform.forward = Vector3.Lerp(owner.CachedTransform.forward, forward, Time.deltaTime * 10.0f);
		}

		/// <summary>
		/// Skips when in AI mode, during stun, while a command is running, or outside neutral.
		/// </summary>
		protected virtual void UpdateNeutral()
		{
			// don't use this function when auto play mode. callback from AI interface.
			if(useAI)
				return;

			// no actual when hit.
			if(stiff > 0.0f)
				return;

			// don't set new command while has current command.
			if(curCommand != Command.None)
				return;
            
			// don't set new command while not in neutral.
			if(!IsNeutral())
				return;

			UpdateForward();

			// reset velocity.
			if(velocity == Vector3.zero)
			{
				// With no input, speed decays fast (20×deltaTime per frame) until it drops to 0.1
				// or below, then Stop zeros it. The run blend is cleared at once.
				if(curSpeed > 0.1f)
				{
					curSpeed = Mathf.Lerp(curSpeed, 0.0f, Time.deltaTime * 20.0f);
				}
				else
				{
					Stop();
				}

				// no run ani.
				runAniTo = Vector2.zero;
				curRunAni = Vector2.zero;
			}
			else
			{
				// Moves at full move speed normally and at 0.7 of it while aiming.
				RunTo(velocity, 1.0f, 0.7f);
			}
            
			// StartCommand opens a reservation only when none exists, and EndCommand runs only
			// once SetCommand has stored an attack in it. Example: Attack1 pressed in Idle is
			// reserved by SetCommand, and the next UpdateNeutral passes it through ApplyCommand to
			// AttackTo, which sets curCommand.
			StartCommand();
			if(reservedCmd != null && reservedCmd.command != Command.None)
			{
				EndCommand();
			}
		}
        
		/// <summary>
		/// In AI mode the reservation is dropped. A dead owner returns without touching it.
		/// </summary>
		protected override void StartCommand()
		{
			if(useAI)
			{
				reservedCmd = null;
				return;
			}

			// don't play if death.
			if(!owner.HP.IsAlive)
				return;

			if(reservedCmd == null)
			{
				reservedCmd = new CharacterAnimation.ReservedCmd();
				// A new reservation starts with the current command cleared.
				ClearCommand();
			}
		}

		protected override void EndCommand()
		{
			if(useAI)
			{
				reservedCmd = null;
				return;
			}

			// don't play if death.
			if(!owner.HP.IsAlive)
				return;

			if(reservedCmd != null)
			{
				ApplyCommand(reservedCmd.direction, reservedCmd.command);
				reservedCmd = null;
			}
		}

		/// <summary>
		/// Only Attack1 and Attack2 act here; any other command is ignored.
		/// </summary>
		protected override void ApplyCommand(Vector3 direction, Command cmd)
		{
			if(useAI)
			{
				reservedCmd = null;
				return;
			}

			// don't play if death.
			if(!owner.HP.IsAlive)
				return;

			switch(cmd)
			{
			       case Command.Attack1: AttackTo(direction, cmd); break;
			       case Command.Attack2: AttackTo(direction, cmd); break;
			}
		}

		/// <summary>
		/// Needs a living owner and stamina. From neutral it first looks for a back-attack target.
		/// If one exists, the back attack plays only when TryBackAttack succeeds, and no ordinary
		/// attack is set either way. Without a target, or outside neutral, the command becomes
		/// curCommand.
		/// </summary>
		void AttackTo(Vector3 dir, Command cmd)
		{
			if(!owner.HP.IsAlive)
				return;

			if(!owner.Stamina.IsEnough(0.0f))
				return;
            
			cmdDirection = dir;
			if(IsNeutral())
			{
				MoveController backTarget = owner.FindBackAttackTarget();
				if(backTarget != null)
				{
					if(owner.TryBackAttack(backTarget))
						Back_Attack();
				}
				else
				{
					curCommand = cmd;
				}
			}
			else
			{
				curCommand = cmd;
			}
		}

		/// <summary>
		/// Turns raw input into an attack direction. Zero input becomes the current facing, and a
		/// lock-on target overrides both with the flat unit vector toward it.
		/// </summary>
		protected Vector3 ReviseTarget(Vector3 vel)
		{
			Vector3 v = vel;

			// always set forward.
			if(v == Vector3.zero)
				v = owner.CachedTransform.forward;

			// 타겟을 락온 시키는 시스템
			// new lock-on system
			if(owner.TargetController != null)
			{
				v = owner.TargetController.CachedTransform.position - owner.CachedTransform.position;
				v.y = 0.0f;
				v.Normalize();
			}

			return v;
		}

		/// <summary>
		/// Starts a charge only from neutral, when not already skilling, with stamina, and when the
		/// owner accepts a 30-second Skill1 cooldown. The count is set to -1 and Charge restarts
		/// from time 0.
		/// </summary>
		protected virtual void StartSkill()
		{
			if(!owner.HP.IsAlive)
				return;

			// can't skill except neutral state.
			if(!IsNeutral())
				return;

			if(IsSkilling())
				return;

			if(!owner.Stamina.IsEnough(0.0f))
				return;

			if(owner.StartSkillCoolTime(Command.Skill1, 30.0f))
			{
				SetChargeCount(-1);

				animator.Play(charge_State, 0, 0.0f );
			}
		}
		
		protected override void StartCharge()
		{
			SetChargeCount(0);
		}

		/// <summary>
		/// Counts charge steps. Example: starting at 0, the fourth exit from Charge makes the count
		/// 4, which is above 3 and fires at once. FireSkill then plays no skill state for 4 but
		/// still notifies the owner.
		/// </summary>
		protected override void AddCharge()
		{
			// is not charging?
			if(chargeCount < 0)
				return;
            
			// add charge count
			SetChargeCount(chargeCount + 1);
            
			// auto fire when charge count bigger than limit.
			if(chargeCount > 3)
				FireSkill();
		}

		/// <summary>
		/// Counts 1 to 3 select Skill1 to Skill3; a count below 1 does nothing.
		/// </summary>
		protected virtual void FireSkill()
		{
			if(chargeCount < 1)
				return;
            
			switch(chargeCount)
			{
			       case 1: animator.Play(skill1_State, 0, 0.0f ); break;
			       case 2: animator.Play(skill2_State, 0, 0.0f ); break;
			       case 3: animator.Play(skill3_State, 0, 0.0f ); break;
			       default: break; // no skill anim.
			}

			if(owner != null)
				owner.OnFireSkill();
		}

		/// <summary>
		/// Rejects a request only when Gesture is already playing with the same index. The index is
		/// stored as a float because it feeds the Gesture parameter getter.
		/// </summary>
		public override bool PlayGesture( int gesture_index )
		{
			if(animator.GetCurrentAnimatorStateInfo(0).fullPathHash == gesture_State &&
			   gesture == gesture_index)
				return false; 

			gesture = gesture_index;

			return base.PlayGesture(gesture_index);
		}

		/// <summary>
		/// Skips when no gesture is stored; otherwise it also shows both weapons.
		/// </summary>
		protected void StopGesture()
		{
			// not in gesture state.
			if(gesture < 0) 
				return;
            
			// reset gesture num.
			gesture = -1;

			ShowWeapon("Both");
		}

		/// <summary>
		/// Plays the potion state from neutral unless it is already playing, and starts a 5-second
		/// HUD cooldown for it.
		/// </summary>
		public override void UsePortion()
		{
			if(!owner.HP.IsAlive)
				return;

			if(!IsNeutral())
				return;

			// already in use portion.
			if(animator.GetCurrentAnimatorStateInfo(0).fullPathHash == usePortion_State)
				return;

			animator.Play(usePortion_State, 0, 0.0f ); 
			PlayerHUD.Instance.PlayCooltime(Command.UsePortion, 5.0f);
		}

		/// <summary>
		/// Entry point for both input paths. While the charge count is above 0, only Skill1 has an
		/// effect, and it fires the skill; every other command is ignored until the charge ends.
		/// </summary>
		public override void SetCommand(Vector3 vel, Command cmd)
		{
			if(useAI)
			{
				// fire skill when charing state.
				if(chargeCount > 0)
				{
					if(cmd == Command.Skill1)
						FireSkill();
				}
				else
				{
					// In AI mode the command and speed are applied directly. Speed is the input
					// magnitude, so a zero vector sets it to 0.
					float speed = vel.magnitude;
				       
					curCommand = cmd;
					curSpeed = speed;
					switch(cmd)
					{
					       case Command.Run: 
						       velocity = vel;
						       break;
					       case Command.Skill1: 
						       StartSkill();
						       break;
					       case Command.UsePortion:
						       UsePortion();
						       break;
					       case Command.None:
						       velocity = Vector3.zero;
						       break;
					}
				}
			}
			else
			{
				// fire skill when charing state.
				if(chargeCount > 0)
				{
					if(cmd == Command.Skill1)
						FireSkill();
				}
				else
				{
					// PLEASE NOTE that 
					// some command will be emit effect at changing animation state.
					// like a attack command.
					switch(cmd)
					{
					       case Command.Run: 
						       velocity = vel;
						       break;
					       // Manual attacks are only reserved here, already turned toward any
					       // lock-on target; UpdateNeutral applies them later.
					       case Command.Attack1: 
						       ReserveCommand(ReviseTarget(vel), cmd);
						       break;
					       case Command.Attack2: 
						       ReserveCommand(ReviseTarget(vel), cmd);
						       break;
					       case Command.Skill1: 
						       StartSkill();
						       break;
					       case Command.UsePortion:
						       UsePortion();
						       break;
					       case Command.None:
						       velocity = Vector3.zero;
						       break;
					}
				}
			}
		}

		/// <summary>
		/// After the base death handling, clears motion, pending input, the run blend and the
		/// charge.
		/// </summary>
		public override void Die()
		{
			base.Die();

			Stop();

			velocity = Vector3.zero;
			reservedCmd = null;
			runAniTo = Vector2.zero;
			curRunAni = Vector2.zero;

			// clear skill.
			SetChargeCount(-1);
		}

		/// <summary>
		/// While aiming, the run blend points along whichever of forward, back, left or right the
		/// input is closest to, using a 0.5 dot threshold. Only that one component is written
		/// before runAniTo is normalized. Example: input 80° to the right gives forwardDot 0.17 and
		/// rightDot 0.98, so x becomes 1. Backward input is scaled by 0.7 before ratio_aim, so from
		/// UpdateNeutral it moves at 0.7×0.7 = 0.49 of move speed.
		/// </summary>
		protected void RunTo(Vector3 vel, float ratio_normal, float ratio_aim)
		{
			if(owner.IsAiming())
			{
				// compute ani to
				Vector3 forward = owner.CachedTransform.forward; forward.y = 0.0f; forward.Normalize();
				Vector3 right = owner.CachedTransform.right; right.y = 0.0f; right.Normalize();
				Vector3 direction = vel; direction.y = 0.0f; direction.Normalize();

				float forwardDot = Vector3.Dot(direction, forward); 
				float rightDot = Vector3.Dot(direction, right); 
				
				float ratioCenter = 0.5f;
				float ratioSide = 1.0f - ratioCenter;
				if(forwardDot > ratioCenter)
				{
					runAniTo.y = 1.0f;
				}
				else if(forwardDot < -ratioCenter)
				{
					runAniTo.y = -1.0f;
					vel *= 0.7f;
				}
				else if(rightDot < -ratioSide)
				{
					runAniTo.x = -1.0f;
				}
				else if(rightDot > ratioSide)
				{
					runAniTo.x = 1.0f;
				}
				
				runAniTo.Normalize();

				MoveTo( vel * owner.CurMoveSpeed * ratio_aim );
			}
			else
			{
				// Without aiming, the blend is set straight to full forward and skips the
				// smoothing.
				runAniTo = new Vector2(0.0f, 1.0f);
				curRunAni = new Vector2(0.0f, 1.0f);

				MoveTo( vel * owner.CurMoveSpeed * ratio_normal );
			}
		}

		/// <summary>
		/// Overwrites the pending command, so only the last attack pressed before the next neutral
		/// update is kept.
		/// </summary>
		protected void ReserveCommand(Vector3 dir, Command cmd)
		{
			if(reservedCmd != null)
			{
				reservedCmd.direction = dir;
				reservedCmd.command = cmd;
			}
		}

		/// <summary>
		/// On entering Idle, clears the command (manual mode only), the combo and the reservation,
		/// zooms the camera to 7 and shows both weapons.
		/// </summary>
		public override void OnNeutralIn()
		{
			if(!useAI)
				ClearCommand(); // init command
			ClearCombo(); // init combo

			owner.ZoomOutCamera(7.0f);

			reservedCmd = null;
            
			ShowWeapon("Both");
		}

		/// <summary>
		/// Entering any defense state cancels pending input and any charge.
		/// </summary>
		protected override void OnAnimatorTransitionIn()
		{
			base.OnAnimatorTransitionIn();

			ShowWeapon("Both");
			reservedCmd = null;
			SetChargeCount(-1);

		}

		/// <summary>
		/// Turns to the direction saved by AttackTo and stops movement, unless in AI mode or
		/// stunned.
		/// </summary>
		protected void SetCmdDirection()
		{
			// don't use this function when auto play mode. callback from AI interface.
			if(useAI)
				return;

			// no actual when hit.
			if(stiff > 0.0f)
				return;

			// always face incoming command direction.
			if(cmdDirection != Vector3.zero)
				owner.CachedTransform.forward = cmdDirection;

			Stop();
		}

		/// <summary>
		/// Part and fatal attack states report 1; other states defer to the base class.
		/// </summary>
		public override float GetRelax()
		{
			AnimatorStateInfo aniState = animator.GetCurrentAnimatorStateInfo(0);

			// extra fatal ani
			if(aniState.fullPathHash == partAttack_State ||
			   aniState.fullPathHash == fatalAttack1_State ||
			   aniState.fullPathHash == fatalAttack2_State)
				return 1.0f;

			return base.GetRelax();
		}

		/// <summary>
		/// Revive, back attack, part attack and fatal attack states make the character untouchable.
		/// </summary>
		public override bool IsUntouchable()
		{
			AnimatorStateInfo aniState = animator.GetCurrentAnimatorStateInfo(0);

			// revive
			if(aniState.fullPathHash == revive_State || 
			// extra attack.
			   aniState.fullPathHash == backAttack_State || 
			   aniState.fullPathHash == partAttack_State ||
			   aniState.fullPathHash == fatalAttack1_State ||
			   aniState.fullPathHash == fatalAttack2_State)
				return true;

			return base.IsUntouchable();
		}

		/// <summary>
		/// Hit3, the strongest plain hit reaction, counts as knockdown.
		/// </summary>
		public override bool IsKnockdown()
		{
			AnimatorStateInfo aniState = animator.GetCurrentAnimatorStateInfo(0);

			// for knockdown
			if(aniState.fullPathHash == hit3_State)
				return true;

			return base.IsKnockdown();
		}

		/// <summary>
		/// Skill and charge states, and the two strongest block states, count as stiffened.
		/// </summary>
		public override bool IsStiffen()
		{
			if(IsSkilling())
				return true;

			AnimatorStateInfo aniState = animator.GetCurrentAnimatorStateInfo(0);
			// for blocking
			if(aniState.fullPathHash == defense3_State ||
			   aniState.fullPathHash == defense4_State)
				return true;

			return base.IsStiffen();
		}

		/// <summary>
		/// Hit uses this to skip a defense state it judges already covered. Net result: true when
		/// the current state equals the request or is Defense4; every other pairing ends false.
		/// </summary>
		public bool IsDefensing(int defense_state)
		{
			AnimatorStateInfo aniState = animator.GetCurrentAnimatorStateInfo(0);
			if(aniState.fullPathHash == defense_state)
				return true;

			if(aniState.fullPathHash == defense1_State)
			{
				if(defense_state == defense2_State || 
				   defense_state == defense3_State || 
				   defense_state == defense4_State)
					return false;
			}
			else if(aniState.fullPathHash == defense2_State)
			{
				if(defense_state == defense3_State || 
				   defense_state == defense4_State)
					return false;
			}
			else if(aniState.fullPathHash == defense3_State)
			{
				if(defense_state == defense4_State)
					return false;
			}
			else if(aniState.fullPathHash == defense4_State)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Random.Range with int bounds excludes the upper bound 3, so Fatal1 and Fatal2 each have
		/// an even chance.
		/// </summary>
		public override void Groggy()
		{
			if(owner.HP.IsAlive)
				return;

			int randIndex = UnityEngine.Random.Range(1, 3);

			if(randIndex == 1)
				animator.Play(fatal1_State, 0);
			else
				animator.Play(fatal2_State, 0);
		}

		void ShowHeadBrakablePart()
		{
			if(owner.Status != null)
				owner.Status.ShowBreakablePart(BMNet.BodyParts.Head);
		}

		void ShowChestBreakablePart()
		{
			if(owner.Status != null)
				owner.Status.ShowBreakablePart(BMNet.BodyParts.Chest);
		}

		/// <summary>
		/// Head maps to Fatal_Hold1 and chest to Fatal_Hold2. ClearAll runs after any part,
		/// including unmapped parts, which play nothing.
		/// </summary>
		public override void Part_Hold(BreakablePart breakable_part)
		{
			switch(breakable_part.part)
			{
			       case BMNet.BodyParts.Head:
				       animator.Play(fatalHold1_State, 0);
				       break;
			       case BMNet.BodyParts.Chest:
				       animator.Play(fatalHold2_State, 0);
				       break;
			}

			ClearAll();
		}
		
		/// <summary>
		/// Restarts the head or chest hit state from time 0, so repeated hits replay it; other
		/// parts play nothing.
		/// </summary>
		public override void Part_Hit(BreakablePart breakable_part)
		{
			switch(breakable_part.part)
			{
			       case BMNet.BodyParts.Head:
				       animator.Play(fatalHit1_State, 0, 0.0f);
				       break;
			       case BMNet.BodyParts.Chest:
				       animator.Play(fatalHit2_State, 0, 0.0f);
				       break;
			}
		}

		/// <summary>
		/// Head and chest map to Fatal_Attack1 and Fatal_Attack2, which GetRelax and IsUntouchable
		/// treat specially.
		/// </summary>
		public override void Fatal_Attack(BreakablePart breakable_part)
		{
			switch(breakable_part.part)
			{
			       case BMNet.BodyParts.Head:
				       animator.Play(fatalAttack1_State, 0, 0.0f);
				       break;
			       case BMNet.BodyParts.Chest:
				       animator.Play(fatalAttack2_State, 0, 0.0f);
				       break;
			}
		}

		public override void Part_Attack()
		{
			animator.Play(partAttack_State, 0);
		}

		public override void Revive()
		{
			if(!owner.HP.IsAlive)
				return;

			animator.Play(revive_State, 0);
		}

		/// <summary>
		/// Does not restart Falling when it is already playing.
		/// </summary>
		public override void Falling()
		{
			// play nothing when death.
			if(!owner.HP.IsAlive)
				return;

			// already falling.
			if(animator.GetCurrentAnimatorStateInfo(0).fullPathHash == falling_State)
				return;

			animator.Play(falling_State, 0);
		}

		public override bool IsFalling()
		{
			// play nothing when death.
			if(!owner.HP.IsAlive)
				return false;

			if(animator.GetCurrentAnimatorStateInfo(0).fullPathHash == falling_State)
				return true;

			return false;
		}

		/// <summary>
		/// Charge counts as skilling, so StartSkill cannot restart a charge in progress.
		/// </summary>
		protected virtual bool IsSkilling()
		{
			// play nothing when death.
			if(!owner.HP.IsAlive)
				return false;

			AnimatorStateInfo aniState = animator.GetCurrentAnimatorStateInfo(0);
			if(aniState.fullPathHash == skill1_State ||
			   aniState.fullPathHash == skill2_State ||
			   aniState.fullPathHash == skill3_State ||
			   aniState.fullPathHash == charge_State)
				return true;

			return false;
		}

		protected override void ResumeStamina(int resume)
		{
			if(owner != null)
				owner.ResumeStamina(resume);
		}

		/// <summary>
		/// curSpeed here is the animator Speed value: 1 for aiming movement and 2 otherwise, not a
		/// world speed.
		/// </summary>
		protected override void MoveTo(Vector3 move)
		{
			base.MoveTo(move);

			if(owner.IsAiming())
				curSpeed = 1.0f;
			else
				curSpeed = 2.0f;
		}

		protected override void Stop()
		{
			base.Stop();

			curSpeed = 0.0f;
		}

		/// <summary>
		/// Chooses one reaction: a back hit, an explosion, a guard by level, or a plain hit by
		/// step.
		/// </summary>
		public override void Hit (Affect_Damage affect, int hit_step, bool back_attack)
		{
			// play nothing when death.
			if(!owner.HP.IsAlive)
				return;

			ShowWeapon("Both");

			// hit reaction.
			int aniState = 0;
			if(back_attack)
			{
				aniState = backHit_State;
			}
			else
			{
				Vector3 hitDir = affect.GetHitDirection();
				
				// Explosion reactions stun for 0.3 seconds and face the hit direction.
				if(affect.GetAffectType() == AffectType.Explosion)
				{
					aniState = explode_State;
					stiff = 0.3f;
					
					if(hitDir != Vector3.zero)
						owner.CachedTransform.forward = hitDir;
				}
				else if(affect.IsGuarded())
				{
					// Guard level picks the defense state. 0 or less plays Defense0 at once and
					// returns without clearing velocity; 1 gives Defense1, 2 gives Defense2, 3 to
					// 9 gives Defense3, and 10 or more gives Defense4. Example: level 5 gives
					// Defense3 and turns to the hit direction.
					int defense = affect.GetGuardLevel();
					if(defense <= 0)
					{
						animator.Play(defense0_State, 0, 0.0f );
						return;
					}
					else if(defense == 1)
					{
						aniState = defense1_State;
					}
					else if(defense == 2)
					{
						aniState = defense2_State;
						
						if(hitDir != Vector3.zero)
							owner.CachedTransform.forward = hitDir;
					}
					else if(3 <= defense && defense <= 9)
					{
						aniState = defense3_State;
						
						if(hitDir != Vector3.zero)
							owner.CachedTransform.forward = hitDir;
					}
					else
					{
						aniState = defense4_State;
						
						if(hitDir != Vector3.zero)
							owner.CachedTransform.forward = hitDir;
					}

					// no playing when smae hit state.
					if(IsDefensing(aniState))
						return;
				}
				else
				{
					// A hit step of 0 or less plays nothing. Steps 1, 2 and 3 or more map to Hit1
					// to Hit3 with 0.1, 0.2 and 0.3 seconds of stun, and steps from 2 up turn to
					// the hit direction.
					if(hit_step <= 0)
						return;
					
					if(hit_step == 1)
					{
						aniState = hit1_State;
						
						stiff = 0.1f;
					}
					else if(hit_step == 2)
					{
						aniState = hit2_State;

						stiff = 0.2f;

						if(hitDir != Vector3.zero)
							owner.CachedTransform.forward = hitDir;
					}
					else if(hit_step >= 3)
					{
						aniState = hit3_State;
						
						stiff = 0.3f;
						
						if(hitDir != Vector3.zero)
							owner.CachedTransform.forward = hitDir;
					}

					// no playing when smae hit state.
					if(IsHitting(aniState))
						return;
				}
			}
            
			// play hit ani
			if(aniState != 0)
			{
				// Any reaction that plays also stops neutral movement by clearing velocity.
				animator.Play(aniState, 0);
				velocity = Vector3.zero;
			}
		}

		protected override void SetTransitionEvents () {}

		/// <summary>
		/// Dequeues until one command is applied. Step commands are tested 5 units ahead in their
		/// direction with Util.IsOnGround and dropped when that point is off ground. Example: a
		/// queue of LeftStep then Attack1 with no ground to the left discards LeftStep and sets
		/// Attack1; later entries stay queued for the next call.
		/// </summary>
		protected override void ApplyAICommand()
		{
			if(useAI)
			{
				ClearCommand();

				// process ai command.
				AIController ai = owner as AIController;
				if(ai != null)
				{
					// process block command first except command list.
					while(ai.commandQueue.Count > 0)
					{
						Command cmd = (Command)ai.commandQueue.Dequeue();
						
						// only try forward step while it is safe.
						if(cmd == Command.ForwardStep || 
						   cmd == Command.BackStep || 
						   cmd == Command.LeftStep || 
						   cmd == Command.RightStep)
						{
							Vector3 pos = owner.CachedTransform.position;
							switch(cmd)
							{
							       case Command.ForwardStep: pos += owner.CachedTransform.forward * 5.0f; break;
							       case Command.BackStep: pos -= owner.CachedTransform.forward * 5.0f; break;
							       case Command.LeftStep: pos -= owner.CachedTransform.right * 5.0f; break;
							       case Command.RightStep: pos += owner.CachedTransform.right * 5.0f; break;
							}

							if(Util.IsOnGround(pos))
							{
								SetCommand(Vector3.zero, cmd);
								break;
							}
						}
						else
						{
							SetCommand(Vector3.zero, cmd);
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Both play modes reset the same state, so no motion, reservation, combo or charge carries
		/// across the switch.
		/// </summary>
		public void SetManualPlay()
		{
			ClearAll(); 
			ClearCombo();

			velocity = Vector3.zero;
			curSpeed = 0.0f;
			reservedCmd = null;
			runAniTo = Vector2.zero;
			curRunAni = Vector2.zero;
			SetChargeCount(-1);

			useAI = false; 
		}

		public void SetAutoPlay()
		{
			ClearAll(); 
			ClearCombo();

			velocity = Vector3.zero;
			curSpeed = 0.0f;
			reservedCmd = null;
			runAniTo = Vector2.zero;
			curRunAni = Vector2.zero;
			SetChargeCount(-1);

			useAI = true; 
		}

		/// <summary>
		/// The owner is notified on every set, including resets to -1.
		/// </summary>
		protected void SetChargeCount(int charge_count)
		{
			chargeCount = charge_count;
			if(owner != null)
				owner.OnChargeSkill(chargeCount);
		}

		protected void StartCombo(Command cmd)
		{
			SetCombo(ComboType.Start, cmd);
		}

		protected void EndCombo(Command cmd)
		{
			SetCombo(ComboType.End, cmd);
		}

		protected void MidCombo(Command cmd)
		{
			SetCombo(ComboType.Mid, cmd);
		}

		/// <summary>
		/// In AI mode, or when the owner is dead, the combo is cleared instead of set.
		/// </summary>
		protected virtual void SetCombo(ComboType combo_type, Command cmd)
		{
			if(useAI || !owner.HP.IsAlive)
			{
				ClearCombo();
				return;
			}

			if(owner != null)
				owner.SetCombo(combo_type, cmd, false);
		}

		public void ClearCombo()
		{
			if(owner != null)
				owner.ClearCombo();
		}
	}
}
