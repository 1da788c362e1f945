/*
 * Adds guard and four-way step behaviour to PlayerAnimation by attaching callbacks to named
 * Animator states and overriding how commands are handled. When the character is not AI-driven,
 * SetCommand does not pass Evade or Guard to the base class. It records them with ReserveCommand,
 * and the QuickEvade and QuickGuard callbacks attached to step, hit, attack and skill states later
 * pick up the reservation, turn it into a command and jump the Animator to the matching state with
 * Play. EvadeTo maps a world direction to a step relative to the character's facing. The hash
 * fields let IsGuarding, IsEvading and GetRelax recognise the current layer-0 state.
 */
using UnityEngine;
using BMNet;

namespace Ire
{
    public class DualPlayerAnimation : PlayerAnimation
    {
        /// <summary>
        /// Full-path hashes, so they are compared with AnimatorStateInfo.fullPathHash and passed to
        /// Animator.Play, not with short state names.
        /// </summary>
        int guardIdle_State = Animator.StringToHash("Base Layer.GuardIdle");
        int guardRun_State = Animator.StringToHash("Base Layer.GuardRun");
        int forwardStep_State = Animator.StringToHash("Base Layer.Evade.ForwardStep");
        int backStep_State = Animator.StringToHash("Base Layer.Evade.BackStep");
        int leftStep_State = Animator.StringToHash("Base Layer.Evade.LeftStep");
        int rightStep_State = Animator.StringToHash("Base Layer.Evade.RightStep");

        /// <summary>
        /// itemType is set before base.Awake() so that the base initialization already sees this
        /// value.
        /// </summary>
        protected override void Awake()
        {
            itemType = ItemType._2;
            
            base.Awake();
        }

        /// <summary>
        /// Nothing is registered until states exists and initMecanim is set. base.SetMecanim() runs
        /// first, and the callbacks below are added to the states it prepared.
        /// </summary>
        protected override void SetMecanim()
        {
            if (states == null)
                return;

            if (!initMecanim)
                return;

            base.SetMecanim();

            // Entering GuardIdle stops movement. Both guard states then drive movement each update
            // through UpdateGuard.
            states["Base Layer.GuardIdle"].TransitionIn(Stop);
            states["Base Layer.GuardIdle", "Base Layer.GuardRun"].Update(UpdateGuard);

            states["Base Layer.Back_Release"].Start(SetCmdDirection)
                .TransitionIn(OnAnimatorTransitionIn)
                .After(0.6f, QuickEvade);

            // Step states clear on entry and open a command window from StartCommand at 0.2f to
            // EndCommand at 0.7f. A reserved evade can chain from 0.7f and a reserved guard from
            // 0.8f.
            states["Base Layer.Evade.ForwardStep", "Base Layer.Evade.BackStep", "Base Layer.Evade.LeftStep", "Base Layer.Evade.RightStep"].Start(SetCmdDirection)
                .TransitionIn(ClearAll)
                .At(0.2f, StartCommand)
                .At(0.7f, EndCommand)
                .After(0.7f, QuickEvade)
                .After(0.8f, QuickGuard);

            // Hit reactions have no command window. They only allow a reserved evade or guard to
            // cut the reaction short, and Hit1 allows the evade earlier than the other hits.
            states["Base Layer.Hit.Hit1"].Start(SetCmdDirection)
                .TransitionIn(ClearAll)
                .After(0.6f, QuickEvade)
                .After(0.8f, QuickGuard);
            states["Base Layer.Hit.Hit2"].Start(SetCmdDirection)
                .TransitionIn(ClearAll)
                .After(0.7f, QuickEvade)
                .After(0.8f, QuickGuard);
            states["Base Layer.Hit.Hit3"].Start(SetCmdDirection)
                .TransitionIn(ClearAll)
                .After(0.7f, QuickEvade)
                .After(0.8f, QuickGuard);

            states["Base Layer.Hit.Explode"].Start(SetCmdDirection)
                .TransitionIn(ClearAll)
                .After(0.7f, QuickEvade)
                .After(0.8f, QuickGuard);

            states["Base Layer.Attack.Evade_Attack"].Start(SetCmdDirection)
                .TransitionIn(OnAnimatorTransitionIn)
                .At(0.2f, StartCommand)
                .At(0.7f, EndCommand)
                .After(0.7f, QuickEvade)
                .After(0.8f, QuickGuard);

            // Attacks entered through OnAnimatorTransitionIn get a StartCommand/EndCommand window.
            // The ClearAll attacks (1-3, 1-4, 1-7, 2-3, 2-4, 2-7) get none, and they are the same
            // states that call EndCombo in SetAttackCombo.
            states["Base Layer.Attack.1-1"].Start(SetCmdDirection)
                .TransitionIn(OnAnimatorTransitionIn)
                .At(0.15f, StartCommand)
                .At(0.62f, EndCommand)
                .After(0.2f, QuickEvade)
                .After(0.8f, QuickGuard);

            states["Base Layer.Attack.1-2"].Start(SetCmdDirection)
                .TransitionIn(OnAnimatorTransitionIn)
                .At(0.15f, StartCommand)
                .At(0.57f, EndCommand)
                .After(0.2f, QuickEvade)
                .After(0.8f, QuickGuard);

            states["Base Layer.Attack.1-3"].Start(SetCmdDirection)
                .TransitionIn(ClearAll)
                .After(0.15f, QuickEvade)
                .After(0.8f, QuickGuard);

            states["Base Layer.Attack.1-4"].Start(SetCmdDirection)
                .TransitionIn(ClearAll)
                .After(0.15f, QuickEvade)
                .After(0.8f, QuickGuard);

            states["Base Layer.Attack.1-5"].Start(SetCmdDirection)
                .TransitionIn(OnAnimatorTransitionIn)
                .At(0.15f, StartCommand)
                .At(0.55f, EndCommand)
                .After(0.2f, QuickEvade)
                .After(0.8f, QuickGuard);

            states["Base Layer.Attack.1-6"].Start(SetCmdDirection)
                .TransitionIn(OnAnimatorTransitionIn)
                .At(0.15f, StartCommand)
                .At(0.65f, EndCommand)
                .After(0.2f, QuickEvade)
                .After(0.8f, QuickGuard);

            states["Base Layer.Attack.1-7"].Start(SetCmdDirection)
                .TransitionIn(ClearAll)
                .After(0.15f, QuickEvade)
                .After(0.8f, QuickGuard);

            states["Base Layer.Attack.2-1"].Start(SetCmdDirection)
                .TransitionIn(OnAnimatorTransitionIn)
                .At(0.15f, StartCommand)
                .At(0.41f, EndCommand)
                .After(0.2f, QuickEvade)
                .After(0.8f, QuickGuard);

            states["Base Layer.Attack.2-2"].Start(SetCmdDirection)
                .TransitionIn(OnAnimatorTransitionIn)
                .At(0.15f, StartCommand)
                .At(0.48f, EndCommand)
                .After(0.2f, QuickEvade)
                .After(0.8f, QuickGuard);

            // 2-3 is the only ClearAll attack whose reserved evade waits until 0.5f. The other
            // ClearAll attacks allow it from 0.15f.
            states["Base Layer.Attack.2-3"].Start(SetCmdDirection)
                .TransitionIn(ClearAll)
                .After(0.5f, QuickEvade)
                .After(0.8f, QuickGuard);

            states["Base Layer.Attack.2-4"].Start(SetCmdDirection)
                .TransitionIn(ClearAll)
                .After(0.15f, QuickEvade)
                .After(0.8f, QuickGuard);

            states["Base Layer.Attack.2-5"].Start(SetCmdDirection)
                .TransitionIn(OnAnimatorTransitionIn)
                .At(0.15f, StartCommand)
                .At(0.5f, EndCommand)
                .After(0.2f, QuickEvade)
                .After(0.8f, QuickGuard);

            states["Base Layer.Attack.2-6"].Start(SetCmdDirection)
                .TransitionIn(OnAnimatorTransitionIn)
                .At(0.15f, StartCommand)
                .At(0.6f, EndCommand)
                .After(0.2f, QuickEvade)
                .After(0.8f, QuickGuard);

            states["Base Layer.Attack.2-7"].Start(SetCmdDirection)
                .TransitionIn(ClearAll)
                .After(0.15f, QuickEvade)
                .After(0.8f, QuickGuard)
                .After(0.8f, QuickGuard);

            // Skills get no SetCmdDirection start callback and no command window, only the evade
            // and guard cut-ins.
            states["Base Layer.Skill1"].TransitionIn(OnAnimatorTransitionIn)
                .After(0.7f, QuickEvade)
                .After(0.8f, QuickGuard);

            states["Base Layer.Skill2"].TransitionIn(OnAnimatorTransitionIn)
                .After(0.75f, QuickEvade)
                .After(0.8f, QuickGuard);

            states["Base Layer.Skill3"].TransitionIn(OnAnimatorTransitionIn)
                .After(0.8f, QuickEvade)
                .After(0.8f, QuickGuard);

            // A second set of registrations on states already configured above adds the points
            // where an AI-driven character applies its command.
            states["Base Layer.Evade.ForwardStep", "Base Layer.Evade.BackStep", "Base Layer.Evade.LeftStep", "Base Layer.Evade.RightStep"]
                .At(0.2f, ApplyAICommand)
                .After(0.7f, QuickEvade);

            states["Base Layer.Attack.Evade_Attack"].At(0.5f, ApplyAICommand);

            states["Base Layer.Attack.1-1"].At(0.2f, ApplyAICommand);
            states["Base Layer.Attack.1-2"].At(0.2f, ApplyAICommand);
            states["Base Layer.Attack.1-3"].At(0.2f, ApplyAICommand);
            states["Base Layer.Attack.1-4"].At(0.2f, ApplyAICommand);
            states["Base Layer.Attack.1-5"].At(0.2f, ApplyAICommand);
            states["Base Layer.Attack.1-6"].At(0.2f, ApplyAICommand);
            states["Base Layer.Attack.1-7"].At(0.2f, ApplyAICommand);

            states["Base Layer.Attack.2-1"].At(0.2f, ApplyAICommand);
            states["Base Layer.Attack.2-2"].At(0.2f, ApplyAICommand);
            states["Base Layer.Attack.2-3"].At(0.2f, ApplyAICommand);
            states["Base Layer.Attack.2-4"].At(0.2f, ApplyAICommand);
            states["Base Layer.Attack.2-5"].At(0.2f, ApplyAICommand);
            states["Base Layer.Attack.2-6"].At(0.2f, ApplyAICommand);
            states["Base Layer.Attack.2-7"].At(0.2f, ApplyAICommand);

            states["Base Layer.Skill1"].At(0.3f, ApplyAICommand);
            states["Base Layer.Skill2"].At(0.3f, ApplyAICommand);
            states["Base Layer.Skill3"].At(0.3f, ApplyAICommand);
        }

        /// <summary>
        /// Builds two combo chains. 1-1 starts an Attack1 chain and 2-1 starts an Attack2 chain,
        /// and each later step reports the command that leads into it. The states that call
        /// EndCombo reset the combo with ClearCombo on transition out.
        /// </summary>
        protected override void SetAttackCombo()
        {
            states["Base Layer.Attack.1-1"].At(0.2f, () => StartCombo(Command.Attack1));
            states["Base Layer.Attack.1-2"].At(0.2f, () => MidCombo(Command.Attack1));
            states["Base Layer.Attack.1-3"].At(0.2f, () => EndCombo(Command.Attack1)).TransitionOut(ClearCombo);
            states["Base Layer.Attack.1-4"].At(0.2f, () => EndCombo(Command.Attack2)).TransitionOut(ClearCombo);
            states["Base Layer.Attack.1-5"].At(0.2f, () => MidCombo(Command.Attack2));
            states["Base Layer.Attack.1-6"].At(0.2f, () => MidCombo(Command.Attack1));
            states["Base Layer.Attack.1-7"].At(0.2f, () => EndCombo(Command.Attack2)).TransitionOut(ClearCombo);

            states["Base Layer.Attack.2-1"].At(0.2f, () => StartCombo(Command.Attack2));
            states["Base Layer.Attack.2-2"].At(0.2f, () => MidCombo(Command.Attack2));
            states["Base Layer.Attack.2-3"].At(0.2f, () => EndCombo(Command.Attack2)).TransitionOut(ClearCombo);
            states["Base Layer.Attack.2-4"].At(0.2f, () => EndCombo(Command.Attack1)).TransitionOut(ClearCombo);
            states["Base Layer.Attack.2-5"].At(0.2f, () => MidCombo(Command.Attack1));
            states["Base Layer.Attack.2-6"].At(0.2f, () => MidCombo(Command.Attack2));
            states["Base Layer.Attack.2-7"].At(0.2f, () => EndCombo(Command.Attack1)).TransitionOut(ClearCombo);
        }

        /// <summary>
        /// Runs only for a living, player-controlled character. A zero velocity means no guard
        /// movement is held, so speed decays and the run blend is cleared. Any other velocity runs
        /// toward it.
        /// </summary>
        void UpdateGuard()
        {
            if (useAI)
                return;

            if (!owner.HP.IsAlive)
                return;

            // UpdateForward is called before velocity is read, because velocity is only assigned
            // by SetCommand on Guard.
            UpdateForward();
            
            if (velocity == Vector3.zero)
            {
                // The speed decay depends on frame rate. At 60 fps the factor is about 0.33, so a
                // speed of 3 drops to about 2 in one frame, and once it is 0.1 or less Stop() ends
                // the movement.
                if (curSpeed > 0.1f)
                    curSpeed = Mathf.Lerp(curSpeed, 0f, Time.deltaTime * 20f);
                else Stop();

                runAniTo = Vector2.zero;
                curRunAni = Vector2.zero;
            }
            else
            {
                RunTo(velocity, 0.3f, 0.3f);
            }
        }

        /// <summary>
        /// Called at set points of states to consume a reserved evade. A dead or AI-driven
        /// character drops the reservation. An active command or a step already playing leaves the
        /// reservation waiting for a later call.
        /// </summary>
        void QuickEvade()
        {
            if (useAI)
            {
                reservedCmd = null;
                return;
            }

            if (!owner.HP.IsAlive)
            {
                reservedCmd = null;
                return;
            }

            if (curCommand != Command.None)
                return;

            if (IsEvading())
                return;

            // With no reservation, an empty ReservedCmd is created. A reservation for any command
            // other than Evade is left untouched here.
            if (reservedCmd == null)
                reservedCmd = new ReservedCmd();
            else if (reservedCmd.command == Command.Evade)
            {
                // curCommand was None just before this call. If EvadeTo returns early for stamina,
                // it stays None, no case matches, and the reservation is still cleared.
                EvadeTo(reservedCmd.direction);

                switch (curCommand)
                {
		        case Command.ForwardStep:
			        // Play with normalized time 0 restarts the step from its first frame, even
			        // when the Animator would otherwise blend.
			        animator.Play(forwardStep_State, 0, 0f);
			        break;
		        case Command.BackStep:
			        animator.Play(backStep_State, 0, 0f);
			        break;
		        case Command.LeftStep:
			        animator.Play(leftStep_State, 0, 0f);
			        break;
		        case Command.RightStep:
			        animator.Play(rightStep_State, 0, 0f);
			        break;
                }

                reservedCmd = null;
            }
        }

        /// <summary>
        /// Same gating as QuickEvade, but a reserved Guard becomes the guard command and the
        /// Animator jumps straight to GuardIdle.
        /// </summary>
        void QuickGuard()
        {
            if (useAI)
            {
                reservedCmd = null;
                return;
            }

            if (!owner.HP.IsAlive)
            {
                reservedCmd = null;
                return;
            }

            if (curCommand != Command.None)
                return;

            if (IsGuarding())
                return;

            if (reservedCmd == null)
                reservedCmd = new ReservedCmd();
            else if (reservedCmd.command == Command.Guard)
            {
                GuardTo(reservedCmd.direction);
                animator.Play(guardIdle_State, 0, 0f);
                
                reservedCmd = null;
            }
        }

        /// <summary>
        /// Dead characters ignore commands. The base handling runs first, and then Evade and Guard
        /// get their extra handling.
        /// </summary>
        protected override void ApplyCommand(Vector3 direction, Command cmd)
        {
            if (!owner.HP.IsAlive)
                return;

            base.ApplyCommand(direction, cmd);

            switch (cmd)
            {
                case Command.Evade:
                    EvadeTo(direction);
                    break;
                case Command.Guard:
                    GuardTo(direction);
                    break;
            }
        }

        /// <summary>
        /// Picks a step from the horizontal direction to the target. When
        /// owner.Stamina.IsEnough(0f) is false it returns early and curCommand is not changed.
        /// </summary>
        void EvadeTo(Vector3 to)
        {
            if (!owner.Stamina.IsEnough(0f))
                return;

            // Facing, right and target are all flattened and normalized, so the dot products below
            // are cosines in the ground plane.
            Vector3 forward = owner.CachedTransform.forward;
            forward.y = 0f;
            forward.Normalize();

            Vector3 right = owner.CachedTransform.right;
            right.y = 0f;
            right.Normalize();
    
            Vector3 normalTo = to;
            normalTo.y = 0f;
            normalTo.Normalize();

            // A direction with no horizontal part, zero or straight up or down, defaults to a back
            // step.
            if (normalTo == Vector3.zero)
            {
                cmdDirection = Vector3.zero;
                curCommand = Command.BackStep;
            }
            else
            {
                float f = Vector3.Dot(normalTo, forward);
                float r = Vector3.Dot(normalTo, right);

                // Front and back need a cosine above 0.8, and sides need above 0.2. For a
                // normalized flat vector with |f| ≤ 0.8, |r| is at least 0.6, so one of the four
                // steps is always chosen. Example: facing +z, target (1,0,1) gives f = r ≈ 0.707,
                // so the result is RightStep.
                float tfBound = 0.8f;
                float lrBound = 1f - tfBound;

                if (f > tfBound) //포워드
                {
                    cmdDirection = Vector3.zero;
                    curCommand = Command.ForwardStep;
                }
                else if (f < -tfBound) //백
                {
                    cmdDirection = Vector3.zero;
                    curCommand = Command.BackStep;
                }
                else if (r < -lrBound)
                {
                    cmdDirection = Vector3.zero;
                    curCommand = Command.LeftStep;
                }
                else if (r > lrBound)
                {
                    cmdDirection = Vector3.zero;
                    curCommand = Command.RightStep;
                }
            }
        }

        /// <summary>
        /// The guard command is set only when layer 0 is not mid-transition. Otherwise the call
        /// leaves curCommand unchanged.
        /// </summary>
        void GuardTo(Vector3 dir)
        {
            bool inTransition = animator.IsInTransition(0);

            if (inTransition)
                return;

            curCommand = Command.Guard;
        }

        /// <summary>
        /// Both guard states report a fixed 0.3. Every other state uses the base value.
        /// </summary>
        public override float GetRelax()
        {
            AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);

            if (stateInfo.fullPathHash == guardIdle_State || stateInfo.fullPathHash == guardRun_State)
                return 0.3f;

            return base.GetRelax();
        }

        /// <summary>
        /// The base Defense0 state counts as guarding only while the guard command is active. Both
        /// guard states count as guarding on their own.
        /// </summary>
        public override bool IsGuarding()
        {
            AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);

            if (stateInfo.fullPathHash == guardIdle_State || stateInfo.fullPathHash == guardRun_State)
                return true;

            if (stateInfo.fullPathHash == defense0_State && curCommand == Command.Guard)
                return true;

            return false;
        }

        /// <summary>
        /// The four step states count as evading, and anything else falls back to the base check.
        /// </summary>
        public override bool IsEvading()
        {
            AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);

            if (stateInfo.fullPathHash == forwardStep_State ||
                stateInfo.fullPathHash == backStep_State ||
                stateInfo.fullPathHash == leftStep_State ||
                stateInfo.fullPathHash == rightStep_State)
                return true;

            return base.IsEvading();
        }

        /// <summary>
        /// Only player input is intercepted here. AI-driven commands always go straight to the base
        /// class.
        /// </summary>
        public override void SetCommand(Vector3 vel, Command cmd)
        {
            if (!useAI)
            {
                switch (cmd)
                {
                    // Releasing input (None), or Skill3, drops an active guard before the base
                    // class handles the command.
                    case Command.None:
                    case Command.Skill3:
                        if (curCommand == Command.Guard)
                            ClearCommand();
                        break;
                    // An evade is only reserved and does not reach the base class. QuickEvade
                    // applies it later at a permitted point in the current state.
                    case Command.Evade:
                        ReserveCommand(vel, cmd);
                        return;
                    case Command.Guard:
                        // The velocity is kept so UpdateGuard can move while guarding. A new
                        // reservation is made only when not already guarding, so holding guard
                        // does not keep re-reserving it.
                        velocity = vel;

                        if (curCommand != Command.Guard)
                            ReserveCommand(vel, cmd);
                        return;
                }
            }

            base.SetCommand(vel, cmd);
        }
    }
}
