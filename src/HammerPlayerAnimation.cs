/*
 * Drives a hammer-wielding player's animator. SetMecanim and SetAttackCombo hook callbacks onto
 * named animator states: timed command windows, hit reactions, guard movement, combo links, and AI
 * command points. Guard and evade input goes through SetCommand into a reserved command. The
 * QuickEvade and QuickGuard callbacks consume that reservation and play the matching step or guard
 * state directly. reservedCmd, curCommand and velocity are shared between the input path, the
 * per-frame guard update and the animator queries (IsGuarding, IsEvading, GetRelax).
 */
using UnityEngine;
using System;
using Ire.StateMachine;

namespace Ire
{
    public class HammerPlayerAnimation : PlayerAnimation
    {
        /// <summary>
        /// Full-path hashes, computed once per instance. They are compared against fullPathHash
        /// from layer 0 and passed to animator.Play, so they must match the controller's state
        /// paths exactly, including the Evade sub-state machine prefix.
        /// </summary>
        int guardIdle_State = Animator.StringToHash("Base Layer.GuardIdle");
        int guardRun_State = Animator.StringToHash("Base Layer.GuardRun");
        int forwardStep_State = Animator.StringToHash("Base Layer.Evade.ForwardStep");
        int backStep_State = Animator.StringToHash("Base Layer.Evade.BackStep");

        protected override void Awake()
        {
            // Assigned before base.Awake runs, so any use of itemType inside the base Awake
            // already sees the hammer value.
            itemType = BMNet.ItemType.HAMMER;
            base.Awake();
        }

        protected override void SetMecanim()
        {
            // Returns without registering anything if the state table is missing or the base has
            // not flagged the animator as ready.
            if (states == null) { return; }
            if (!initMecanim) { return; }

            base.SetMecanim();

            // Both guard states share one per-frame handler, so moving between idle and running
            // guard keeps the same speed and stop logic.
            states["Base Layer.GuardIdle"].TransitionIn(Stop);
            states["Base Layer.GuardIdle", "Base Layer.GuardRun"].Update(UpdateGuard);

            // The two After times open a quick evade window and then a quick guard window. In the
            // hit states the guard time stays at 0.8, and for Hit2, Hit3 and Explode it equals the
            // evade time.
            states["Base Layer.Back_Release"].Start(SetCmdDirection).TransitionIn(OnAnimatorTransitionIn).After(0.6f, QuickEvade).After(0.8f, QuickGuard);
            states["Base Layer.Hit.Hit1"].Start(SetCmdDirection).TransitionIn(ClearAll).After(0.6f, QuickEvade).After(0.8f, QuickGuard);
            states["Base Layer.Hit.Hit2"].Start(SetCmdDirection).TransitionIn(ClearAll).After(0.8f, QuickEvade).After(0.8f, QuickGuard);
            states["Base Layer.Hit.Hit3"].Start(SetCmdDirection).TransitionIn(ClearAll).After(0.8f, QuickEvade).After(0.8f, QuickGuard);
            states["Base Layer.Hit.Explode"].Start(SetCmdDirection).TransitionIn(ClearAll).After(0.8f, QuickEvade).After(0.8f, QuickGuard);

            // StartCommand and EndCommand bracket each step's command window, here 0.2 to 0.55.
            // QuickEvade may fire from 0.4, inside that window.
            states["Base Layer.Evade.ForwardStep"].Start(SetCmdDirection).TransitionIn(OnAnimatorTransitionIn).At(0.2f, StartCommand).At(0.55f, EndCommand).After(0.4f, QuickEvade).After(0.8f, QuickGuard);
            states["Base Layer.Evade.BackStep"].Start(SetCmdDirection).TransitionIn(OnAnimatorTransitionIn).At(0.2f, StartCommand).At(0.55f, EndCommand).After(0.4f, QuickEvade).After(0.8f, QuickGuard);

            // Attack timings differ per clip. For example, Evade_Attack runs its command window
            // from 0.12 to 0.28 and allows evade at 0.2 and guard at 0.5. Attack02_3 delays both,
            // to 0.4 and 0.7.
            states["Base Layer.Attack.Evade_Attack"].Start(SetCmdDirection).TransitionIn(OnAnimatorTransitionIn).At(0.12f, StartCommand).At(0.28f, EndCommand).After(0.2f, QuickEvade).After(0.5f, QuickGuard);

            states["Base Layer.Attack.Attack01_1"].Start(SetCmdDirection).TransitionIn(OnAnimatorTransitionIn).At(0.12f, StartCommand).At(0.36f, EndCommand).After(0.2f, QuickEvade).After(0.5f, QuickGuard);
            states["Base Layer.Attack.Attack01_2"].Start(SetCmdDirection).TransitionIn(OnAnimatorTransitionIn).At(0.12f, StartCommand).At(0.41f, EndCommand).After(0.2f, QuickEvade).After(0.5f, QuickGuard);
            states["Base Layer.Attack.Attack01_3"].Start(SetCmdDirection).TransitionIn(OnAnimatorTransitionIn).At(0.12f, StartCommand).At(0.40f, EndCommand).After(0.2f, QuickEvade).After(0.5f, QuickGuard);

            states["Base Layer.Attack.Attack01_2_1"].Start(SetCmdDirection).TransitionIn(OnAnimatorTransitionIn).At(0.20f, StartCommand).At(0.36f, EndCommand).After(0.2f, QuickEvade).After(0.5f, QuickGuard);
            states["Base Layer.Attack.Attack01_3_1"].Start(SetCmdDirection).TransitionIn(OnAnimatorTransitionIn).At(0.25f, StartCommand).At(0.36f, EndCommand).After(0.2f, QuickEvade).After(0.5f, QuickGuard);

            states["Base Layer.Attack.Attack02_1"].Start(SetCmdDirection).TransitionIn(OnAnimatorTransitionIn).At(0.12f, StartCommand).At(0.38f, EndCommand).After(0.2f, QuickEvade).After(0.5f, QuickGuard);
            states["Base Layer.Attack.Attack02_2"].Start(SetCmdDirection).TransitionIn(OnAnimatorTransitionIn).At(0.12f, StartCommand).At(0.41f, EndCommand).After(0.2f, QuickEvade).After(0.5f, QuickGuard);
            states["Base Layer.Attack.Attack02_3"].Start(SetCmdDirection).TransitionIn(OnAnimatorTransitionIn).At(0.12f, StartCommand).At(0.41f, EndCommand).After(0.4f, QuickEvade).After(0.7f, QuickGuard);

            states["Base Layer.Attack.Attack02_2_1"].Start(SetCmdDirection).TransitionIn(OnAnimatorTransitionIn).At(0.15f, StartCommand).At(0.38f, EndCommand).After(0.2f, QuickEvade).After(0.5f, QuickGuard);
            states["Base Layer.Attack.Attack02_3_1"].Start(SetCmdDirection).TransitionIn(OnAnimatorTransitionIn).At(0.15f, StartCommand).At(0.38f, EndCommand).After(0.2f, QuickEvade).After(0.5f, QuickGuard);

            // Skills have no StartCommand/EndCommand window. Only the quick-evade time varies
            // among them (0.45, 0.55, 0.65).
            states["Base Layer.Skill1"].TransitionIn(OnAnimatorTransitionIn).After(0.45f, QuickEvade).After(0.8f, QuickGuard);
            states["Base Layer.Skill2"].TransitionIn(OnAnimatorTransitionIn).After(0.55f, QuickEvade).After(0.8f, QuickGuard);
            states["Base Layer.Skill3"].TransitionIn(OnAnimatorTransitionIn).After(0.65f, QuickEvade).After(0.8f, QuickGuard);

            // AI hook points are registered in a separate pass, after the per-state chains above,
            // on the same state entries.
            states["Base Layer.Evade.ForwardStep"].At(0.55f, ApplyAICommand);
            states["Base Layer.Evade.BackStep"].At(0.55f, ApplyAICommand);
            states["Base Layer.Attack.Evade_Attack"].At(0.56f, ApplyAICommand);
            states["Base Layer.Attack.Attack01_1"].At(0.2f, ApplyAICommand);
            states["Base Layer.Attack.Attack01_2"].At(0.2f, ApplyAICommand);
            states["Base Layer.Attack.Attack01_3"].At(0.2f, ApplyAICommand);
            states["Base Layer.Attack.Attack01_2_1"].At(0.2f, ApplyAICommand);
            states["Base Layer.Attack.Attack01_3_1"].At(0.2f, ApplyAICommand);
            states["Base Layer.Attack.Attack02_1"].At(0.2f, ApplyAICommand);
            states["Base Layer.Attack.Attack02_2"].At(0.2f, ApplyAICommand);
            states["Base Layer.Attack.Attack02_3"].At(0.2f, ApplyAICommand);
            states["Base Layer.Attack.Attack02_2_1"].At(0.2f, ApplyAICommand);
            states["Base Layer.Attack.Attack02_3_1"].At(0.2f, ApplyAICommand);
            states["Base Layer.Skill1"].At(0.3f, ApplyAICommand);
            states["Base Layer.Skill2"].At(0.3f, ApplyAICommand);
            states["Base Layer.Skill3"].At(0.3f, ApplyAICommand);
        }

        protected override void SetAttackCombo()
        {
            // Opening and follow-up attacks of the first chain start a combo keyed to Attack1.
            states["Base Layer.Attack.Attack01_1"].At(0.2f, () => { StartCombo(Command.Attack1); });
            states["Base Layer.Attack.Attack01_2_1"].At(0.2f, () => { StartCombo(Command.Attack1); });
            states["Base Layer.Attack.Attack01_3_1"].At(0.2f, () => { StartCombo(Command.Attack1); });

            // Finishing attacks call EndCombo with the command that continues into the other
            // chain: Attack01_3 with Attack2, Attack02_3 with Attack1. Combo state is cleared when
            // the state is left.
            states["Base Layer.Attack.Attack01_3"].At(0.2f, () => { EndCombo(Command.Attack2); }).TransitionOut(ClearCombo);
            states["Base Layer.Attack.Attack01_2"].At(0.2f, () => { EndCombo(Command.Attack1); }).TransitionOut(ClearCombo);

            states["Base Layer.Attack.Attack02_1"].At(0.2f, () => { StartCombo(Command.Attack2); });

            states["Base Layer.Attack.Attack02_2_1"].At(0.2f, () => { StartCombo(Command.Attack2); });
            states["Base Layer.Attack.Attack02_3_1"].At(0.2f, () => { StartCombo(Command.Attack2); });

            states["Base Layer.Attack.Attack02_2"].At(0.2f, () => { EndCombo(Command.Attack2); }).TransitionOut(ClearCombo);
            states["Base Layer.Attack.Attack02_3"].At(0.2f, () => { EndCombo(Command.Attack1); }).TransitionOut(ClearCombo);
        }

        /// <summary>
        /// Player-only guard movement. AI-controlled or dead owners are skipped. It uses the
        /// velocity stored by SetCommand when a Guard command arrives.
        /// </summary>
        void UpdateGuard()
        {
            if (useAI) { return; }
            if (!owner.HP.IsAlive) { return; }

            UpdateForward();

            if (velocity == Vector3.zero)
            {
                if (curSpeed > 0.1f)
                {
                    // Eases speed toward zero. At 60 fps the factor is about 0.33, so a speed of 1
                    // drops to about 0.67 in one frame. Once it is at or below 0.1, Stop is called
                    // instead.
                    curSpeed = Mathf.Lerp(curSpeed, 0, Time.deltaTime * 20);
                }
                else
                {
                    Stop();
                }

                // Blend targets are zeroed together so the run animation does not keep blending
                // toward a stale direction.
                runAniTo = Vector2.zero;
                curRunAni = Vector2.zero;
            }
            else
            {
                RunTo(velocity, 0.3f, 0.3f);
            }
        }

        /// <summary>
        /// The first call with no reservation only creates an empty ReservedCmd. A later call acts
        /// only if the reservation holds Evade. AI control or death discards any reservation.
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
            if (curCommand != Command.None) { return; }
            if (IsEvading()) { return; }

            if (reservedCmd == null)
            {
                reservedCmd = new ReservedCmd();
            }
            else if (reservedCmd.command == Command.Evade)
            {
                EvadeTo(reservedCmd.direction);

                // EvadeTo leaves curCommand at ForwardStep or BackStep, or leaves it unchanged
                // (None) when stamina fails, in which case no state is played.
                switch (curCommand)
                {
                    case Command.ForwardStep:
                    case Command.LeftStep:
                    case Command.RightStep:
                        // Playing from normalized time 0 on layer 0 restarts the step clip even if
                        // it was already running.
                        animator.Play(forwardStep_State, 0, 0);
                        break;
                    case Command.BackStep:
                        animator.Play(backStep_State, 0, 0);
                        break;
                }

                reservedCmd = null;
            }
        }

        /// <summary>
        /// Mirrors QuickEvade for Guard. It is skipped while already guarding, and on success it
        /// jumps straight into GuardIdle.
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
            if (curCommand != Command.None) { return; }
            if (IsGuarding()) { return; }

            if (reservedCmd == null)
            {
                reservedCmd = new ReservedCmd();
            }
            else if (reservedCmd.command == Command.Guard)
            {
                GuardTo(reservedCmd.direction);

                animator.Play(guardIdle_State, 0, 0);

                reservedCmd = null;
            }
        }

        /// <summary>
        /// The base handling runs first, then Evade and Guard get the hammer-specific direction and
        /// state logic. Dead owners get neither.
        /// </summary>
        protected override void ApplyCommand(Vector3 direction, Command cmd)
        {
            if (!owner.HP.IsAlive) { return; }

            base.ApplyCommand(direction, cmd);

            switch (cmd)
            {
                case Command.Evade: EvadeTo(direction); break;
                case Command.Guard: GuardTo(direction); break;
            }
        }

        /// <summary>
        /// No effect unless the stamina check with an argument of 0 passes. The forward, right and
        /// target vectors are flattened to the horizontal plane before comparison.
        /// </summary>
        void EvadeTo(Vector3 to)
        {
            if (!owner.Stamina.IsEnough(0)) { return; }

            Vector3 forward = owner.CachedTransform.forward;
            forward.y = 0f;
            forward.Normalize();

            Vector3 right = owner.CachedTransform.right;
            right.y = 0f;
            right.Normalize();

            Vector3 dir = to;
            dir.y = 0f;
            dir.Normalize();

            // A zero or vertical-only input normalizes to zero and becomes a back step with no
            // direction.
            if (dir == Vector3.zero)
            {
                cmdDirection = dir;
                curCommand = Command.BackStep;
            }
            else
            {
                // For a unit horizontal dir, fAngle² + rAngle² = 1. If |rAngle| ≤ 0.2 then
                // |fAngle| ≥ 0.98, so one of the four branches always matches. For example, dir =
                // right gives fAngle 0 and rAngle 1, which takes the last branch.
                float fAngle = Vector3.Dot(dir, forward);
                float rAngle = Vector3.Dot(dir, right);

                float dA = 0.8f;
                float dA2 = 1f - dA;

                if (fAngle > dA)
                {
                    cmdDirection = dir;
                }
                else if (fAngle < -dA)
                {
                    cmdDirection = dir;
                }
                else if (rAngle < -dA2)
                {
                    cmdDirection = dir;
                }
                else if (rAngle > dA2)
                {
                    cmdDirection = dir;
                }

                // Every non-zero input ends as ForwardStep; only cmdDirection carries the actual
                // heading.
                curCommand = Command.ForwardStep;
            }
        }

        /// <summary>
        /// The direction is not used. The command is refused while layer 0 is mid-transition, so a
        /// later reservation or call has to retry.
        /// </summary>
        void GuardTo(Vector3 dir)
        {
            var transition = animator.IsInTransition(0);
            if (transition) { return; }

            curCommand = Command.Guard;
        }

        #region states
        public override float GetRelax()
        {
            var state = animator.GetCurrentAnimatorStateInfo(0);

            if (state.fullPathHash == guardIdle_State
                || state.fullPathHash == guardRun_State)
            {
                // Guard states report a fixed value of 0.3. All other states defer to the base.
                return 0.3f;
            }

            return base.GetRelax();
        }

        public override bool IsGuarding()
        {
            var state = animator.GetCurrentAnimatorStateInfo(0);

            if (state.fullPathHash == guardIdle_State
                || state.fullPathHash == guardRun_State)
            {
                return true;
            }

            // The base defense state counts as guarding only while the current command is Guard.
            if (state.fullPathHash == defense0_State && curCommand == Command.Guard) { return true; }

            return false;
        }

        public override bool IsEvading()
        {
            var state = animator.GetCurrentAnimatorStateInfo(0);
            if (state.fullPathHash == forwardStep_State || state.fullPathHash == backStep_State)
            {
                return true;
            }

            return base.IsEvading();
        }

        #endregion

        /// <summary>
        /// For player input, Evade always and Guard usually are only reserved and return without
        /// reaching the base. None releases an active guard and then continues to the base. Other
        /// commands, and every command under AI, go straight to the base.
        /// </summary>
        public override void SetCommand(Vector3 vel, Command cmd)
        {
            if (!useAI)
            {
                switch (cmd)
                {
                    case Command.None:
                        {
                            if (curCommand == Command.Guard)
                            {
                                ClearCommand();
                            }
                        }
                        break;

                    case Command.Evade: ReserveCommand(vel, cmd); return;

                    case Command.Guard:
                        {
                            // Velocity is stored on every Guard input so UpdateGuard can move the
                            // player. A reservation is made only when not already guarding.
                            velocity = vel;

                            if (curCommand != Command.Guard)
                            {
                                ReserveCommand(vel, cmd);
                            }
                        }
                        return;
                }
            }

            base.SetCommand(vel, cmd);
        }
    }
}
