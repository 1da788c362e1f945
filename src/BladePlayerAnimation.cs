/*
 * Drives a blade-wielding player's Mecanim animator on top of PlayerAnimation. SetMecanim and
 * SetAttackCombo attach callbacks to named animator states: timed command windows, AI command
 * hooks, combo steps, and late quick-evade and quick-guard checks. Player input reaches
 * SetCommand, which queues evade and guard requests in reservedCmd. QuickEvade and QuickGuard
 * later consume that reservation when a state's timer reaches them, and EvadeTo and GuardTo turn
 * it into curCommand. IsGuarding, IsEvading and GetRelax read the current layer-0 state hash, so
 * their answers follow the animator rather than the stored command.
 */
using UnityEngine;
using BMNet;

namespace Ire
{
	//-----------------------------------------------------------------------------
	// class BladePlayerAnimation
	//-----------------------------------------------------------------------------
	public class BladePlayerAnimation : PlayerAnimation
	{
		/// <summary>
		/// These are full-path hashes, compared with AnimatorStateInfo.fullPathHash, so each string
		/// must hold the layer name and any sub-state-machine path exactly as in the controller.
		/// </summary>
		private	int		guardIdle_State			= Animator.StringToHash("Base Layer.GuardIdle");
		private	int		guardRun_State			= Animator.StringToHash("Base Layer.GuardRun");

		private	int		forwardStep_State		= Animator.StringToHash("Base Layer.Evade.ForwardStep");
		private	int		backStep_State			= Animator.StringToHash("Base Layer.Evade.BackStep");

		///	<summary>
		///	Awake this instance.
		///	</summary>
		protected	override	void	Awake()
		{
			// The item type is assigned before base.Awake so it is already in place when the base
			// initialization runs.
			itemType		=	BMNet.ItemType.Blade;

			base.Awake();
		}

		///	<summary>
		///	Sets the mecanim.
		///	</summary>
		/*! このメソッドよりStateが使えるため、各AnimationクラスはこのメソッドでAnimationのイベントなどをセットしています。
			StateにConnect、TransitionIn、TransitionOutなどのメソッドで各状態の変更時に呼ばれる関数を、Atやタイマーで特定時間で呼ばれる関数をセットできます。
			追加で指定時間で関数を呼ぶタイマーをセットしたい場合は、このメソッド内で「animator.AddStateMachine(new ステートマシンクラス());」でタイマークラスを生成できます。

			ここでセットしているイベントは、キャラコンやPlayerAnimationクラスの機能を実現するために使われます。
			こうする事で、アニメーションイベントの代わりにStateのAtやタイマーにて攻撃検出のタイミングを調整したりでき、アニメションを変えずに、攻撃範囲の変更やモーションのイベントタイミングを調整できます。
			詳しく知りたい方はこれらのクラスをご参照ください。*/
		protected	override	void	SetMecanim()
		{
			// Both guards return before base.SetMecanim, so if states is missing or initMecanim is
			// false, no callbacks are registered at all.
			if (states==null)		return;
			if (!initMecanim)		return;

			base.SetMecanim();

			states["Base Layer.GuardIdle"].
				TransitionIn(Stop);
			// A single Update callback serves both guard states, so steering while guarding works
			// the same whether the character stands or runs.
			states["Base Layer.GuardIdle",
					"Base Layer.GuardRun"].
				Update(UpdateGuard);

			states["Base Layer.Back_Release"].Start(SetCmdDirection).
				TransitionIn(OnAnimatorTransitionIn).
				After(0.6f, QuickEvade).After(0.8f, QuickGuard);

			// Each Hit state, like Back_Release above, opens a late window: on the state's timer,
			// QuickEvade runs after 0.6 and QuickGuard after 0.8. A reserved evade can therefore
			// cut the reaction short before a reserved guard can.
			states["Base Layer.Hit.Hit1"].Start(SetCmdDirection).
				TransitionIn(ClearAll).
				After(0.6f, QuickEvade).
				After(0.8f, QuickGuard);
			states["Base Layer.Hit.Hit2"].Start(SetCmdDirection).
				TransitionIn(ClearAll).
				After(0.7f, QuickEvade).	After(0.8f, QuickGuard);
			states["Base Layer.Hit.Hit3"].Start(SetCmdDirection).
				TransitionIn(ClearAll).
				After(0.7f, QuickEvade).	After(0.8f, QuickGuard);
			states["Base Layer.Hit.Explode"].Start(SetCmdDirection).
				TransitionIn(ClearAll).
				After(0.7f, QuickEvade).	After(0.8f, QuickGuard);

			states["Base Layer.Evade.ForwardStep"].Start(SetCmdDirection).
				TransitionIn(ClearAll).
				At(0.2f, StartCommand).		At(0.55f, EndCommand).
				After(0.6f, QuickEvade).	After(0.8f, QuickGuard);

			states["Base Layer.Evade.BackStep"].Start(SetCmdDirection).
				TransitionIn(ClearAll).
				At(0.1f, StartCommand).		At(0.55f, EndCommand).
				After(0.6f, QuickEvade).	After(0.8f, QuickGuard);
				
			// Evade attacks open the quick-evade window at 0.2, much earlier than the evade steps'
			// 0.6, so an evade can chain from these attacks almost at once.
			states["Base Layer.Attack.Evade_Attack"].Start(SetCmdDirection).
				TransitionIn(OnAnimatorTransitionIn).
				At(0.2f, StartCommand).		At(0.55f, EndCommand).
				After(0.2f, QuickEvade).	After(0.5f, QuickGuard);
			states["Base Layer.Attack.Backstep_Evade_Attack"].Start(SetCmdDirection).
				TransitionIn(OnAnimatorTransitionIn).
				At(0.2f, StartCommand).		At(0.55f, EndCommand).
				After(0.2f, QuickEvade).	After(0.5f, QuickGuard);


			states["Base Layer.Attack.Vertical_Cut_01"].Start(SetCmdDirection).
				TransitionIn(OnAnimatorTransitionIn).
				At(0.2f, StartCommand).		At(0.5f, EndCommand).
				After(0.2f, QuickEvade).	After(0.8f, QuickGuard);
			states["Base Layer.Attack.Vertical_Cut_02"].Start(SetCmdDirection).
				TransitionIn(OnAnimatorTransitionIn).
				At(0.2f, StartCommand).		At(0.5f, EndCommand).
				After(0.2f, QuickEvade).	After(0.8f, QuickGuard);
			// The third to fifth cuts register no StartCommand/EndCommand pair, unlike the first
			// two, and reset with ClearAll rather than OnAnimatorTransitionIn.
			states["Base Layer.Attack.Vertical_Cut_03"].Start(SetCmdDirection).
				TransitionIn(ClearAll).
				After(0.2f, QuickEvade).	After(0.8f, QuickGuard);
			states["Base Layer.Attack.Vertical_Cut_04"].Start(SetCmdDirection).
				TransitionIn(ClearAll).
				After(0.2f, QuickEvade).	After(0.8f, QuickGuard);
			states["Base Layer.Attack.Vertical_Cut_05"].Start(SetCmdDirection).
				TransitionIn(ClearAll).
				After(0.4f, QuickEvade).	After(0.8f, QuickGuard);

			states["Base Layer.Attack.Horizontal_Cut_01"].Start(SetCmdDirection).
				TransitionIn(OnAnimatorTransitionIn).
				At(0.2f, StartCommand).		At(0.5f, EndCommand).
				After(0.2f, QuickEvade).	After(0.8f, QuickGuard);
			states["Base Layer.Attack.Horizontal_Cut_02"].Start(SetCmdDirection).
				TransitionIn(OnAnimatorTransitionIn).
				At(0.2f, StartCommand).		At(0.5f, EndCommand).
				After(0.2f, QuickEvade).	After(0.8f, QuickGuard);
			states["Base Layer.Attack.Horizontal_Cut_03"].Start(SetCmdDirection).
				TransitionIn(ClearAll).
				After(0.2f, QuickEvade).	After(0.8f, QuickGuard);
			states["Base Layer.Attack.Horizontal_Cut_04"].Start(SetCmdDirection).
				TransitionIn(ClearAll).
				After(0.2f, QuickEvade).	After(0.8f, QuickGuard);
			states["Base Layer.Attack.Horizontal_Cut_05"].Start(SetCmdDirection).
				TransitionIn(ClearAll).
				After(0.2f, QuickEvade).	After(0.8f, QuickGuard);

			states["Base Layer.Skill1"].TransitionIn(OnAnimatorTransitionIn).
				After(0.6f, QuickEvade).	After(0.8f, QuickGuard);
			states["Base Layer.Skill2"].TransitionIn(OnAnimatorTransitionIn).
				After(0.68f, QuickEvade).	After(0.8f, QuickGuard);
			states["Base Layer.Skill3"].TransitionIn(OnAnimatorTransitionIn).
				After(0.76f, QuickEvade).	After(0.8f, QuickGuard);


			// This second block adds ApplyAICommand hooks to states already configured above; it
			// adds to their callbacks rather than replacing them.
			states["Base Layer.Evade.ForwardStep"].
				At(0.55f, ApplyAICommand).After(0.6f, QuickEvade);
			states["Base Layer.Evade.BackStep"].
				At(0.5f, ApplyAICommand).	After(0.6f, QuickEvade);
			states["Base Layer.Attack.Evade_Attack"].		At(0.55f, ApplyAICommand);
			states["Base Layer.Attack.Backstep_Evade_Attack"].At(0.55f, ApplyAICommand);

			states["Base Layer.Attack.Vertical_Cut_01"].	At(0.3f, ApplyAICommand);
			states["Base Layer.Attack.Vertical_Cut_02"].	At(0.3f, ApplyAICommand);
			states["Base Layer.Attack.Vertical_Cut_03"].	At(0.3f, ApplyAICommand);
			states["Base Layer.Attack.Horizontal_Cut_04"].	At(0.3f, ApplyAICommand);
			states["Base Layer.Attack.Horizontal_Cut_05"].	At(0.3f, ApplyAICommand);
			states["Base Layer.Attack.Horizontal_Cut_01"].	At(0.3f, ApplyAICommand);
			states["Base Layer.Attack.Vertical_Cut_05"].	At(0.3f, ApplyAICommand);
			states["Base Layer.Attack.Vertical_Cut_04"].	At(0.3f, ApplyAICommand);
			states["Base Layer.Attack.Horizontal_Cut_02"].	At(0.3f, ApplyAICommand);
			states["Base Layer.Attack.Horizontal_Cut_03"].	At(0.3f, ApplyAICommand);

			states["Base Layer.Skill1"].					At(0.3f, ApplyAICommand);
			states["Base Layer.Skill2"].					At(0.3f, ApplyAICommand);
			states["Base Layer.Skill3"].					At(0.3f, ApplyAICommand);
		}

		///	<summary>
		///	Sets the attack combo.
		///	</summary>
		protected	override	void	SetAttackCombo()
		{
			// The vertical cuts form the Attack1 chain and the horizontal cuts the Attack2 chain.
			// Each starts at cut 01, continues at cut 02, and ends at 03, 04 or 05, whose
			// TransitionOut clears the combo so the next input starts a fresh chain.
			states["Base Layer.Attack.Vertical_Cut_01"].	At(0.2f, ()=>{ StartCombo(Command.Attack1); });
			states["Base Layer.Attack.Vertical_Cut_02"].	At(0.2f, ()=>{  MidCombo(Command.Attack1); });
			states["Base Layer.Attack.Vertical_Cut_03"].	At(0.2f, ()=>{  EndCombo(Command.Attack1); }).
													TransitionOut(ClearCombo);
			states["Base Layer.Attack.Vertical_Cut_04"].	At(0.2f, ()=>{  EndCombo(Command.Attack1); }).
													TransitionOut(ClearCombo);
			states["Base Layer.Attack.Vertical_Cut_05"].	At(0.2f, ()=>{  EndCombo(Command.Attack1); }).
													TransitionOut(ClearCombo);
			states["Base Layer.Attack.Horizontal_Cut_01"].	At(0.2f, ()=>{ StartCombo(Command.Attack2); });
			states["Base Layer.Attack.Horizontal_Cut_02"].	At(0.2f, ()=>{  MidCombo(Command.Attack2); });
			states["Base Layer.Attack.Horizontal_Cut_03"].	At(0.2f, ()=>{  EndCombo(Command.Attack2); }).
													TransitionOut(ClearCombo);
			states["Base Layer.Attack.Horizontal_Cut_04"].	At(0.2f, ()=>{  EndCombo(Command.Attack2); }).
													TransitionOut(ClearCombo);
			states["Base Layer.Attack.Horizontal_Cut_05"].	At(0.2f, ()=>{  EndCombo(Command.Attack2); }).
													TransitionOut(ClearCombo);
		}

		///	<summary>
		///	Updates the guard.
		///	</summary>
		void	UpdateGuard()
		{
			// Only a live player-controlled character steers while guarding; AI characters are
			// moved through the command path instead.
			if (useAI)					return;
			if (!owner.HP.IsAlive)		return;

			UpdateForward();
			if (velocity == Vector3.zero) 
			{
				// The speed eases toward zero each frame and snaps to Stop once at or below 0.1.
				// For example, with curSpeed 1.0 and deltaTime 0.02, the lerp factor is 0.4,
				// giving 0.6, then 0.36 on the next frame.
				if (curSpeed > 0.1f)	curSpeed = Mathf.Lerp(curSpeed, 0.0f, Time.deltaTime * 20.0f);
				else					Stop();

				runAniTo	= Vector2.zero;
				curRunAni	= Vector2.zero;
			}
			else
			{
				RunTo(velocity, 0.3f, 0.3f);
			}
		}

		///	<summary>
		///	Quicks the evade.
		///	</summary>
		void	QuickEvade()
		{
			// AI and dead characters drop any reservation, so a stale evade cannot fire later.
			if (useAI) {
				reservedCmd		= null;
				return;
			}
			if (!owner.HP.IsAlive) {
				reservedCmd		= null;
				return;
			}
			if (curCommand != Command.None)	return;
			if (IsEvading())				return;
			// With nothing reserved, an empty ReservedCmd is stored and nothing plays; only a
			// reservation whose command is Evade triggers the step.
			if (reservedCmd == null) {
				reservedCmd		= new ReservedCmd();
			}
			else if (reservedCmd.command == Command.Evade) {
				EvadeTo(reservedCmd.direction);
				// Playing at normalized time 0 restarts the step even if the animator is
				// mid-transition. If EvadeTo returned early for lack of stamina, curCommand is
				// still None, no case matches and nothing plays, but the reservation is still
				// cleared.
				switch (curCommand) {
				case Command.ForwardStep:
				case Command.LeftStep:
				case Command.RightStep:
					animator.Play(forwardStep_State, 0, 0.0f);
					break;
				case Command.BackStep:
					animator.Play(backStep_State, 0, 0.0f);
					break;
				}

				reservedCmd		= null;
			}
		}

		///	<summary>
		///	Quicks the guard.
		///	</summary>
		void	QuickGuard()
		{
			if (useAI) {
				reservedCmd		= null;
				return;
			}
			if (!owner.HP.IsAlive) {
				reservedCmd		= null;
				return;
			}
			if (curCommand != Command.None)	return;
			if (IsGuarding())				return;
			if (reservedCmd == null) {
				reservedCmd		= new ReservedCmd();
			}
			else if (reservedCmd.command == Command.Guard) {
				GuardTo(reservedCmd.direction);
				// The guard pose is forced immediately at its start rather than waiting for the
				// animator's own transition.
				animator.Play(guardIdle_State, 0, 0.0f);
				reservedCmd		= null;
			}
		}

		///	<summary>
		///	Applies the a i command.
		///	</summary>
		///	<param name="direction">Direction.</param>
		///	<param name="cmd">Cmd.</param>
		protected	override	void	ApplyCommand(Vector3 direction, Command cmd)
		{
			// A dead character ignores commands entirely, including the base handling.
			if (!owner.HP.IsAlive)		return;
			base.ApplyCommand(direction, cmd);
			switch (cmd) {
			case Command.Evade:		EvadeTo(direction);		break;
			case Command.Guard:		GuardTo(direction);		break;
			}
		}

		///	<summary>
		///	Evades to.
		///	</summary>
		///	<param name="to">To.</param>
		void	EvadeTo(Vector3 to)
		{
			// A failed stamina check leaves both cmdDirection and curCommand untouched.
			if (!owner.Stamina.IsEnough(0.0f))	return;

			Vector3		front	= owner.CachedTransform.forward;	front.y		= 0.0f;	front.Normalize();
			Vector3		right	= owner.CachedTransform.right;		right.y		= 0.0f;	right.Normalize();
			// The wanted direction is flattened onto the ground plane, as are the front and right
			// axes. A zero input, after normalization, selects a back step with no direction.
			Vector3		dir		= to;								dir.y		= 0.0f;	dir.Normalize();
			if (dir == Vector3.zero) {
				cmdDirection		= dir;
				curCommand			= Command.BackStep;
			}
			else {
				// Each matching branch stores the flattened direction. Any non-zero input ends as
				// ForwardStep, so QuickEvade plays the forward-step state and the stored direction
				// sets where it goes.
				float	dotFront		= Vector3.Dot(dir, front);
				float	dotRight		= Vector3.Dot(dir, right);
				float	SinRad90		= 0.8f;
				float	SinRad30		= 1.0f - SinRad90;
 
				if        (dotFront >  SinRad90) {
					cmdDirection		= dir;
				}
				else if (dotFront < -SinRad90) {
					cmdDirection		= dir;
				}
				else if (dotRight < -SinRad30) {
					cmdDirection		= dir;
				}
				else if (dotRight >  SinRad30) {
					cmdDirection		= dir;
				}
				curCommand			= Command.ForwardStep;
			}
		}

		///	<summary>
		///	Guards to.
		///	</summary>
		///	<param name="dir">Dir.</param>
		void	GuardTo(Vector3 dir)
		{
			// A guard request that arrives while layer 0 is blending between states is ignored
			// rather than queued.
			bool	inTransition	= animator.IsInTransition(0);
			if (inTransition)				return;

			curCommand	= Command.Guard;
		}

		///	<summary>
		///	Gets the relax.
		///	</summary>
		///	<returns>The relax.</returns>
		public	override	float	GetRelax()
		{
			AnimatorStateInfo	info	= animator.GetCurrentAnimatorStateInfo(0);
			// Both guard states report a fixed relax value of 0.3; every other state defers to the
			// base.
			if (info.fullPathHash == guardIdle_State || info.fullPathHash == guardRun_State)		return	0.3f;
			return	base.GetRelax();
		}

		///	<summary>
		///	Determines whether this instance is guarding.
		///	</summary>
		///	<returns><c>true</c> if this instance is guarding; otherwise, <c>false</c>.</returns>
		public	override	bool	IsGuarding()
		{			
			AnimatorStateInfo	info	= animator.GetCurrentAnimatorStateInfo(0);
			if (info.fullPathHash == guardIdle_State ||
				info.fullPathHash == guardRun_State)	return	true;
			// The shared defense state counts as guarding only while the stored command is Guard,
			// so other uses of that state are not mistaken for a guard.
			if (info.fullPathHash == defense0_State &&
				curCommand == Command.Guard)			return	true;
			return	false;
		}

		///	<summary>
		///	Determines whether this instance is evading.
		///	</summary>
		///	<returns><c>true</c> if this instance is evading; otherwise, <c>false</c>.</returns>
		public	override	bool	IsEvading()
		{
			AnimatorStateInfo	info	= animator.GetCurrentAnimatorStateInfo(0);
			// The blade's own step states are checked first, and the base class's evade checks
			// still apply afterwards.
			if (info.fullPathHash == forwardStep_State ||
				info.fullPathHash == backStep_State)			return	true;
			return	base.IsEvading();
		}


		///	<summary>
		///	Sets the command.
		///	</summary>
		///	<param name="vel">Vel.</param>
		///	<param name="cmd">Cmd.</param>
		public	override	void	SetCommand(Vector3 vel, Command cmd)
		{
			if (!useAI) {
				switch (cmd) {
				case Command.None:
				case Command.Move:
					// Moving or releasing input drops an active guard command before normal
					// movement handling, so the character leaves its guard.
					if (curCommand == Command.Guard)		ClearCommand();
					base.SetCommand(vel, cmd);
					break;
				case Command.Evade:
					// Evades are not applied at once; they wait in the reservation until a state's
					// QuickEvade window consumes them.
					ReserveCommand(vel, cmd);
					break;
				case Command.Guard:
					// The velocity is stored even while already guarding, so UpdateGuard can keep
					// steering. A new reservation is made only when the guard is not yet the
					// current command.
					velocity		= vel;
					if (curCommand != Command.Guard)		ReserveCommand(vel, cmd);
					break;
				default:
					base.SetCommand(vel, cmd);
					break;
				}
			}
			else {
				// AI-driven characters bypass the reservation logic and go straight to the base
				// command handling.
				base.SetCommand(vel, cmd);
			}
		}
	}
}
