/*
 * Drives the animator for a player holding the tachi weapon. It hooks callbacks onto named Mecanim
 * states, turns evade and guard input into step or guard animations, and starts a parry skill. For
 * a player who is not AI-driven, SetCommand does not act on evade and guard input at once; it
 * stores each one as a reserved command. The QuickEvade and QuickGuard callbacks later use that
 * reservation, at fixed points in attack, hit, step and parry states, but only while curCommand is
 * None. EvadeTo and GuardTo choose curCommand, and the matching state hash is then played on layer
 * 0. The state queries read the full path hash of the current layer 0 state, so the hash fields
 * must match the controller's state paths.
 */
namespace Ire
{
    using BMNet;
    using System;
    using UnityEngine;

    public class TachiPlayerAnimation : PlayerAnimation
    {
        /// <summary>
        /// Full-path hashes from Animator.StringToHash. Each must match the controller's layer and
        /// state path exactly, because it is compared with fullPathHash and passed to
        /// Animator.Play.
        /// </summary>
        private int guardIdle_State = Animator.StringToHash("Base Layer.GuardIdle");
        private int guardRun_State = Animator.StringToHash("Base Layer.GuardRun");
        private int forwardStep_State = Animator.StringToHash("Base Layer.Evade.ForwardStep");
        private int backStep_State = Animator.StringToHash("Base Layer.Evade.BackStep");
        private int leftStep_State = Animator.StringToHash("Base Layer.Evade.LeftStep");
        private int rightStep_State = Animator.StringToHash("Base Layer.Evade.RightStep");
        /// <summary>
        /// Unlike the other hashes this one is protected. StartSkill plays it to enter the parry
        /// skill, and IsSkilling checks it.
        /// </summary>
        protected int parry_State = Animator.StringToHash("Base Layer.Parry");

        protected override void Awake()
        {
            // The item type is set before base.Awake runs, so anything base.Awake reads from
            // itemType already sees TACHI.
            base.itemType = ItemType.TACHI;
            base.Awake();
        }

        protected override void SetMecanim()
        {
            // With no state table, or while initMecanim is false, the method returns before
            // base.SetMecanim and registers no hooks at all.
            if (base.states == null)
            {
                return;
            }
            if (!this.initMecanim)
            {
                return;
            }
            // Base hooks are registered first, and the registrations below attach tachi-specific
            // callbacks to the same state table.
            base.SetMecanim();
            // Entering GuardIdle stops movement. While either guard state is active, UpdateGuard
            // then runs to steer the guard walk.
            base.states["Base Layer.GuardIdle"].TransitionIn(delegate {
                base.Stop();
            });
            base.states["Base Layer.GuardIdle", "Base Layer.GuardRun"].Update(delegate {
                this.UpdateGuard();
            });
            // Start captures the command direction, and TransitionIn runs OnAnimatorTransitionIn.
            // From 0.6 on, a reserved evade can replace this animation with a step.
            base.states["Base Layer.Back_Release"].Start(delegate {
                base.SetCmdDirection();
            }).TransitionIn(delegate {
                this.OnAnimatorTransitionIn();
            }).After(0.6f, delegate {
                this.QuickEvade();
            });
            // StartCommand at 0.2 and EndCommand at 0.7 bracket the step. From 0.7 a reserved
            // evade can chain another step, and from 0.8 a reserved guard can take over. ClearAll
            // runs on entry instead of OnAnimatorTransitionIn.
            base.states["Base Layer.Evade.ForwardStep", "Base Layer.Evade.BackStep", "Base Layer.Evade.LeftStep", "Base Layer.Evade.RightStep"].Start(delegate {
                base.SetCmdDirection();
            }).TransitionIn(delegate {
                this.ClearAll();
            }).At(0.2f, delegate {
                base.StartCommand();
            }).At(0.7f, delegate {
                this.EndCommand();
            }).After(0.7f, delegate {
                this.QuickEvade();
            }).After(0.8f, delegate {
                this.QuickGuard();
            });
            // Hit reactions register no StartCommand or EndCommand; they differ only in their exit
            // windows. Hit1 allows an evade after 0.6, while Hit2, Hit3 and Explode allow it after
            // 0.7. All four allow a guard after 0.8.
            base.states["Base Layer.Hit.Hit1"].Start(delegate {
                base.SetCmdDirection();
            }).TransitionIn(delegate {
                this.ClearAll();
            }).After(0.6f, delegate {
                this.QuickEvade();
            }).After(0.8f, delegate {
                this.QuickGuard();
            });
            base.states["Base Layer.Hit.Hit2"].Start(delegate {
                base.SetCmdDirection();
            }).TransitionIn(delegate {
                this.ClearAll();
            }).After(0.7f, delegate {
                this.QuickEvade();
            }).After(0.8f, delegate {
                this.QuickGuard();
            });
            base.states["Base Layer.Hit.Hit3"].Start(delegate {
                base.SetCmdDirection();
            }).TransitionIn(delegate {
                this.ClearAll();
            }).After(0.7f, delegate {
                this.QuickEvade();
            }).After(0.8f, delegate {
                this.QuickGuard();
            });
            base.states["Base Layer.Hit.Explode"].Start(delegate {
                base.SetCmdDirection();
            }).TransitionIn(delegate {
                this.ClearAll();
            }).After(0.7f, delegate {
                this.QuickEvade();
            }).After(0.8f, delegate {
                this.QuickGuard();
            });
            // The evade window at 0.6 opens before EndCommand at 0.7. QuickEvade acts only while
            // curCommand is None, so whether the early window takes effect depends on the command
            // state at that moment.
            base.states["Base Layer.Attack.Evade_Attack"].Start(delegate {
                base.SetCmdDirection();
            }).TransitionIn(delegate {
                this.OnAnimatorTransitionIn();
            }).At(0.2f, delegate {
                base.StartCommand();
            }).At(0.7f, delegate {
                this.EndCommand();
            }).After(0.6f, delegate {
                this.QuickEvade();
            }).After(0.75f, delegate {
                this.QuickGuard();
            });
            // The opening and middle combo hits follow one pattern: StartCommand at 0.15 and
            // EndCommand at 0.4, evade after 0.2 and guard after 0.6. Attack_01_2_1 and
            // Attack_02_1 use 0.1 and 0.35 instead. Attack_02 and Attack_02_2 end at 0.36 and
            // 0.38.
            base.states["Base Layer.Attack.Attack_01"].Start(delegate {
                base.SetCmdDirection();
            }).TransitionIn(delegate {
                this.OnAnimatorTransitionIn();
            }).At(0.15f, delegate {
                base.StartCommand();
            }).At(0.4f, delegate {
                this.EndCommand();
            }).After(0.2f, delegate {
                this.QuickEvade();
            }).After(0.6f, delegate {
                this.QuickGuard();
            });
            base.states["Base Layer.Attack.Attack_01_1"].Start(delegate {
                base.SetCmdDirection();
            }).TransitionIn(delegate {
                this.OnAnimatorTransitionIn();
            }).At(0.15f, delegate {
                base.StartCommand();
            }).At(0.4f, delegate {
                this.EndCommand();
            }).After(0.2f, delegate {
                this.QuickEvade();
            }).After(0.6f, delegate {
                this.QuickGuard();
            });
            // The combo finishers register no StartCommand or EndCommand here and run ClearAll on
            // entry. They allow an evade after 0.15 and a guard after 0.6; only Attack_02_2_1 uses
            // 0.5 and 0.7.
            base.states["Base Layer.Attack.Attack_01_1_1"].Start(delegate {
                base.SetCmdDirection();
            }).TransitionIn(delegate {
                this.ClearAll();
            }).After(0.15f, delegate {
                this.QuickEvade();
            }).After(0.6f, delegate {
                this.QuickGuard();
            });
            base.states["Base Layer.Attack.Attack_01_1_2"].Start(delegate {
                base.SetCmdDirection();
            }).TransitionIn(delegate {
                this.ClearAll();
            }).After(0.15f, delegate {
                this.QuickEvade();
            }).After(0.6f, delegate {
                this.QuickGuard();
            });
            base.states["Base Layer.Attack.Attack_01_2"].Start(delegate {
                base.SetCmdDirection();
            }).TransitionIn(delegate {
                this.OnAnimatorTransitionIn();
            }).At(0.15f, delegate {
                base.StartCommand();
            }).At(0.4f, delegate {
                this.EndCommand();
            }).After(0.2f, delegate {
                this.QuickEvade();
            }).After(0.6f, delegate {
                this.QuickGuard();
            });
            base.states["Base Layer.Attack.Attack_01_2_1"].Start(delegate {
                base.SetCmdDirection();
            }).TransitionIn(delegate {
                this.OnAnimatorTransitionIn();
            }).At(0.1f, delegate {
                base.StartCommand();
            }).At(0.35f, delegate {
                this.EndCommand();
            }).After(0.2f, delegate {
                this.QuickEvade();
            }).After(0.6f, delegate {
                this.QuickGuard();
            });
            base.states["Base Layer.Attack.Attack_01_2_1-1"].Start(delegate {
                base.SetCmdDirection();
            }).TransitionIn(delegate {
                this.ClearAll();
            }).After(0.15f, delegate {
                this.QuickEvade();
            }).After(0.6f, delegate {
                this.QuickGuard();
            });
            base.states["Base Layer.Attack.Attack_02"].Start(delegate {
                base.SetCmdDirection();
            }).TransitionIn(delegate {
                this.OnAnimatorTransitionIn();
            }).At(0.15f, delegate {
                base.StartCommand();
            }).At(0.36f, delegate {
                this.EndCommand();
            }).After(0.2f, delegate {
                this.QuickEvade();
            }).After(0.6f, delegate {
                this.QuickGuard();
            });
            base.states["Base Layer.Attack.Attack_02_1"].Start(delegate {
                base.SetCmdDirection();
            }).TransitionIn(delegate {
                this.OnAnimatorTransitionIn();
            }).At(0.1f, delegate {
                base.StartCommand();
            }).At(0.35f, delegate {
                this.EndCommand();
            }).After(0.2f, delegate {
                this.QuickEvade();
            }).After(0.6f, delegate {
                this.QuickGuard();
            });
            base.states["Base Layer.Attack.Attack_02_1_1"].Start(delegate {
                base.SetCmdDirection();
            }).TransitionIn(delegate {
                this.ClearAll();
            }).After(0.15f, delegate {
                this.QuickEvade();
            }).After(0.6f, delegate {
                this.QuickGuard();
            });
            base.states["Base Layer.Attack.Attack_02_2"].Start(delegate {
                base.SetCmdDirection();
            }).TransitionIn(delegate {
                this.OnAnimatorTransitionIn();
            }).At(0.15f, delegate {
                base.StartCommand();
            }).At(0.38f, delegate {
                this.EndCommand();
            }).After(0.2f, delegate {
                this.QuickEvade();
            }).After(0.6f, delegate {
                this.QuickGuard();
            });
            base.states["Base Layer.Attack.Attack_02_2_1"].Start(delegate {
                base.SetCmdDirection();
            }).TransitionIn(delegate {
                this.ClearAll();
            }).After(0.5f, delegate {
                this.QuickEvade();
            }).After(0.7f, delegate {
                this.QuickGuard();
            });
            // Parry has no Start hook, so cmdDirection is not captured here. Both windows open at
            // 0.42, and the QuickEvade hook is registered before the QuickGuard hook.
            base.states["Base Layer.Parry"].TransitionIn(delegate {
                this.ClearAll();
            }).After(0.42f, delegate {
                this.QuickEvade();
            }).After(0.42f, delegate {
                this.QuickGuard();
            });
            // Parry_Attack only gets exit windows: 0.6 for evade and 0.7 for guard.
            base.states["Base Layer.Parry_Attack"].After(0.6f, delegate {
                this.QuickEvade();
            }).After(0.7f, delegate {
                this.QuickGuard();
            });
            // These registrations go back to states already hooked above and add ApplyAICommand:
            // at 0.2 for the steps and the combo states, and at 0.5 for Evade_Attack. The steps
            // also get a QuickEvade hook after 0.7, which only clears the reservation when useAI
            // is set.
            base.states["Base Layer.Evade.ForwardStep", "Base Layer.Evade.BackStep", "Base Layer.Evade.LeftStep", "Base Layer.Evade.RightStep"].At(0.2f, delegate {
                this.ApplyAICommand();
            }).After(0.7f, delegate {
                this.QuickEvade();
            });
            base.states["Base Layer.Attack.Evade_Attack"].At(0.5f, delegate {
                this.ApplyAICommand();
            });
            base.states["Base Layer.Attack.Attack_01"].At(0.2f, delegate {
                this.ApplyAICommand();
            });
            base.states["Base Layer.Attack.Attack_01_1"].At(0.2f, delegate {
                this.ApplyAICommand();
            });
            base.states["Base Layer.Attack.Attack_01_1_1"].At(0.2f, delegate {
                this.ApplyAICommand();
            });
            base.states["Base Layer.Attack.Attack_01_1_2"].At(0.2f, delegate {
                this.ApplyAICommand();
            });
            base.states["Base Layer.Attack.Attack_01_2"].At(0.2f, delegate {
                this.ApplyAICommand();
            });
            base.states["Base Layer.Attack.Attack_01_2_1"].At(0.2f, delegate {
                this.ApplyAICommand();
            });
            base.states["Base Layer.Attack.Attack_01_2_1-1"].At(0.2f, delegate {
                this.ApplyAICommand();
            });
            base.states["Base Layer.Attack.Attack_02"].At(0.2f, delegate {
                this.ApplyAICommand();
            });
            base.states["Base Layer.Attack.Attack_02_1"].At(0.2f, delegate {
                this.ApplyAICommand();
            });
            base.states["Base Layer.Attack.Attack_02_1_1"].At(0.2f, delegate {
                this.ApplyAICommand();
            });
            base.states["Base Layer.Attack.Attack_02_2"].At(0.2f, delegate {
                this.ApplyAICommand();
            });
            base.states["Base Layer.Attack.Attack_02_2_1"].At(0.2f, delegate {
                this.ApplyAICommand();
            });
        }

        /// <summary>
        /// Marks each attack state's place in the combo chain at 0.2. Attack_01 and Attack_02 start
        /// a chain, the intermediate states continue it, and the last state of each branch ends it.
        /// Example: the commands passed along one branch are Attack1 at Attack_01 (StartCombo),
        /// Attack2 at Attack_01_2 and Attack1 at Attack_01_2_1 (MidCombo), then Attack2 at
        /// Attack_01_2_1-1 (EndCombo).
        /// </summary>
        protected override void SetAttackCombo()
        {
            base.states["Base Layer.Attack.Attack_01"].At(0.2f, delegate {
                base.StartCombo(Command.Attack1);
            });
            base.states["Base Layer.Attack.Attack_01_1"].At(0.2f, delegate {
                base.MidCombo(Command.Attack1);
            });
            base.states["Base Layer.Attack.Attack_01_1_1"].At(0.2f, delegate {
                // Only finisher states call ClearCombo when they are left. The intermediate states
                // keep the combo state so that the next hit can continue the chain.
                base.EndCombo(Command.Attack1);
            }).TransitionOut(delegate {
                this.ClearCombo();
            });
            base.states["Base Layer.Attack.Attack_01_1_2"].At(0.2f, delegate {
                base.EndCombo(Command.Attack2);
            }).TransitionOut(delegate {
                this.ClearCombo();
            });
            base.states["Base Layer.Attack.Attack_01_2"].At(0.2f, delegate {
                base.MidCombo(Command.Attack2);
            });
            base.states["Base Layer.Attack.Attack_01_2_1"].At(0.2f, delegate {
                base.MidCombo(Command.Attack1);
            });
            base.states["Base Layer.Attack.Attack_01_2_1-1"].At(0.2f, delegate {
                base.EndCombo(Command.Attack2);
            }).TransitionOut(delegate {
                this.ClearCombo();
            });
            base.states["Base Layer.Attack.Attack_02"].At(0.2f, delegate {
                base.StartCombo(Command.Attack2);
            });
            base.states["Base Layer.Attack.Attack_02_1"].At(0.2f, delegate {
                base.MidCombo(Command.Attack1);
            });
            base.states["Base Layer.Attack.Attack_02_1_1"].At(0.2f, delegate {
                base.EndCombo(Command.Attack1);
            }).TransitionOut(delegate {
                this.ClearCombo();
            });
            base.states["Base Layer.Attack.Attack_02_2"].At(0.2f, delegate {
                base.MidCombo(Command.Attack2);
            });
            base.states["Base Layer.Attack.Attack_02_2_1"].At(0.2f, delegate {
                base.EndCombo(Command.Attack2);
            }).TransitionOut(delegate {
                this.ClearCombo();
            });
        }

        /// <summary>
        /// The parry starts only if the owner is alive and neutral, Parry or Parry_Attack is not
        /// already playing, and the zero-amount stamina check passes. StartSkillCoolTime for Skill1
        /// with 7.5 is called last, so a failed earlier check never reaches it. When it returns
        /// false, nothing is played.
        /// </summary>
        protected override void StartSkill()
        {
            if (!this.owner.HP.IsAlive)
            {
                return;
            }
            if (!base.IsNeutral())
            {
                return;
            }
            if (this.IsSkilling())
            {
                return;
            }
            if (!this.owner.Stamina.IsEnough(0f))
            {
                return;
            }
            if (this.owner.StartSkillCoolTime(Command.Skill1, 7.5f))
            {
                // The charge count is set to -1 before Parry is played from its beginning on layer
                // 0 at normalized time 0.
                base.SetChargeCount(-1);
                base.animator.Play(this.parry_State, 0, 0f);
            }
        }

        /// <summary>
        /// Steering for a live, non-AI player while GuardIdle or GuardRun is the current state. It
        /// is called each time the Update hook on those states fires.
        /// </summary>
        private void UpdateGuard()
        {
            if (base.useAI)
            {
                return;
            }
            if (!base.owner.HP.IsAlive)
            {
                return;
            }
            base.UpdateForward();
            // With no input velocity, the speed eases toward zero and Stop is called once it is at
            // or below 0.1. Example: at deltaTime 0.016 the Lerp factor is 0.32, so a speed of 1
            // becomes 0.68, then about 0.46.
            if (base.velocity == Vector3.zero)
            {
                if (base.curSpeed > 0.1f)
                {
                    base.curSpeed = Mathf.Lerp(base.curSpeed, 0f, Time.deltaTime * 20f);
                }
                else
                {
                    base.Stop();
                }
                // Both the run blend target and its current value are zeroed, so no smoothing
                // toward the old direction remains.
                base.runAniTo = Vector2.zero;
                base.curRunAni = Vector2.zero;
            }
            else
            {
                // With input, movement goes through RunTo using the velocity that SetCommand's
                // Guard case stored.
                base.RunTo(base.velocity, 0.3f, 0.3f);
            }
        }

        /// <summary>
        /// Uses a reserved evade at one of the timed windows. For an AI-driven or dead owner, the
        /// reservation is simply dropped. Otherwise the method acts only while curCommand is None
        /// and no step state (tachi or base) is playing.
        /// </summary>
        private void QuickEvade()
        {
            if (base.useAI)
            {
                base.reservedCmd = null;
            }
            else if (!base.owner.HP.IsAlive)
            {
                base.reservedCmd = null;
            }
            else if (base.curCommand == Command.None)
            {
                if (!base.IsEvading())
                {
                    if (base.reservedCmd == null)
                    {
                        // With nothing reserved, a new ReservedCmd is created and this call does
                        // nothing further.
                        base.reservedCmd = new CharacterAnimation.ReservedCmd();
                    }
                    else if (base.reservedCmd.command == Command.Evade)
                    {
                        // EvadeTo sets curCommand to a step command. It leaves curCommand at None
                        // when the stamina check fails or no direction branch matches. In that
                        // case no state is played below, but the reservation is still dropped.
                        this.EvadeTo(base.reservedCmd.direction);
                        switch (base.curCommand)
                        {
                            case Command.ForwardStep:
                                base.animator.Play(this.forwardStep_State, 0, 0f);
                                break;
                            case Command.BackStep:
                                base.animator.Play(this.backStep_State, 0, 0f);
                                break;
                            case Command.LeftStep:
                                base.animator.Play(this.leftStep_State, 0, 0f);
                                break;
                            case Command.RightStep:
                                base.animator.Play(this.rightStep_State, 0, 0f);
                                break;
                        }
                        base.reservedCmd = null;
                    }
                }
            }
        }

        /// <summary>
        /// Same gating as QuickEvade, but it uses a reserved Guard and checks IsGuarding instead. A
        /// reservation for any other command is left in place.
        /// </summary>
        private void QuickGuard()
        {
            if (base.useAI)
            {
                base.reservedCmd = null;
            }
            else if (!base.owner.HP.IsAlive)
            {
                base.reservedCmd = null;
            }
            else if (base.curCommand == Command.None)
            {
                if (!this.IsGuarding())
                {
                    if (base.reservedCmd == null)
                    {
                        base.reservedCmd = new CharacterAnimation.ReservedCmd();
                    }
                    else if (base.reservedCmd.command == Command.Guard)
                    {
                        // GuardIdle is played even when GuardTo left curCommand at None because
                        // layer 0 was in a transition.
                        this.GuardTo(base.reservedCmd.direction);
                        base.animator.Play(this.guardIdle_State, 0, 0f);
                        base.reservedCmd = null;
                    }
                }
            }
        }

        /// <summary>
        /// A dead owner ignores every command. Otherwise the base handles the command first, and
        /// then Evade or Guard also sets the tachi step or guard command here. Unlike QuickEvade,
        /// this path plays no step state.
        /// </summary>
        protected override void ApplyCommand(Vector3 direction, Command cmd)
        {
            if (!base.owner.HP.IsAlive)
            {
                return;
            }
            base.ApplyCommand(direction, cmd);
            switch (cmd)
            {
                case Command.Evade:
                    this.EvadeTo(direction);
                    break;

                case Command.Guard:
                    this.GuardTo(direction);
                    break;
            }
        }

        /// <summary>
        /// Sorts a world-space direction into one of four steps relative to the owner's facing,
        /// using horizontal components only. It returns without changing anything when the stamina
        /// check fails.
        /// </summary>
        private void EvadeTo(Vector3 to)
        {
            if (!base.owner.Stamina.IsEnough(0f))
            {
                return;
            }
            // Forward and right are flattened and renormalized, so a pitched transform does not
            // shrink the dot products.
            Vector3 forward = base.owner.CachedTransform.forward;
            forward.y = 0f;
            forward.Normalize();
            Vector3 right = base.owner.CachedTransform.right;
            right.y = 0f;
            right.Normalize();
            to.y = 0f;
            to.Normalize();
            // Vector3.Normalize returns zero for a near-zero vector, so a direction with no
            // horizontal part lands here and produces a back step.
            if (to == Vector3.zero)
            {
                base.cmdDirection = Vector3.zero;
                base.curCommand = Command.BackStep;
            }
            else
            {
                // Forward and back steps need a dot above 0.8, which is within about 37 degrees of
                // the axis. Side steps need a right dot beyond 0.2. Example: a direction 45
                // degrees between forward and right gives 0.707 for both, which fails 0.8 and
                // passes 0.2, so RightStep is chosen. If no branch matches, curCommand stays as it
                // was.
                float forwardDot = Vector3.Dot(to, forward);
                float rightDot = Vector3.Dot(to, right);
                float ratioCenter = 0.8f;
                float ratioSide = 1f - ratioCenter;
                if (forwardDot > ratioCenter)
                {
                    base.cmdDirection = Vector3.zero;
                    base.curCommand = Command.ForwardStep;
                }
                else if (forwardDot < -ratioCenter)
                {
                    base.cmdDirection = Vector3.zero;
                    base.curCommand = Command.BackStep;
                }
                else if (rightDot < -ratioSide)
                {
                    base.cmdDirection = Vector3.zero;
                    base.curCommand = Command.LeftStep;
                }
                else if (rightDot > ratioSide)
                {
                    base.cmdDirection = Vector3.zero;
                    base.curCommand = Command.RightStep;
                }
            }
        }

        /// <summary>
        /// Guard is set only when layer 0 is not in a transition. Otherwise curCommand stays as it
        /// was.
        /// </summary>
        private void GuardTo(Vector3 dir)
        {
            bool inTransition = base.animator.IsInTransition(0);
            if (!inTransition)
            {
                base.curCommand = Command.Guard;
            }
        }

        /// <summary>
        /// Both guard states report a fixed 0.3. Every other state uses the base value.
        /// </summary>
        public override float GetRelax()
        {
            AnimatorStateInfo currentAnimatorStateInfo = base.animator.GetCurrentAnimatorStateInfo(0);
            if ((currentAnimatorStateInfo.fullPathHash == this.guardIdle_State) || (currentAnimatorStateInfo.fullPathHash == this.guardRun_State))
            {
                return 0.3f;
            }
            return base.GetRelax();
        }

        /// <summary>
        /// Besides the two tachi guard states, the base defense0 state counts as guarding, but only
        /// while curCommand is Guard.
        /// </summary>
        public override bool IsGuarding()
        {
            AnimatorStateInfo currentAnimatorStateInfo = base.animator.GetCurrentAnimatorStateInfo(0);
            if ((currentAnimatorStateInfo.fullPathHash == this.guardIdle_State) || (currentAnimatorStateInfo.fullPathHash == this.guardRun_State))
            {
                return true;
            }
            return ((currentAnimatorStateInfo.fullPathHash == base.defense0_State) && (base.curCommand == Command.Guard));
        }

        /// <summary>
        /// Adds the four tachi step states to whatever the base already counts as evading.
        /// </summary>
        public override bool IsEvading()
        {
            AnimatorStateInfo currentAnimatorStateInfo = base.animator.GetCurrentAnimatorStateInfo(0);
            if (((currentAnimatorStateInfo.fullPathHash == this.forwardStep_State) || (currentAnimatorStateInfo.fullPathHash == this.backStep_State)) || ((currentAnimatorStateInfo.fullPathHash == this.leftStep_State) || (currentAnimatorStateInfo.fullPathHash == this.rightStep_State)))
            {
                return true;
            }
            return base.IsEvading();
        }

        /// <summary>
        /// A dead owner never counts as skilling. Otherwise only Parry or the base Parry_Attack
        /// state does.
        /// </summary>
        protected override bool IsSkilling()
        {
            if (!base.owner.HP.IsAlive)
            {
                return false;
            }
            AnimatorStateInfo currentAnimatorStateInfo = base.animator.GetCurrentAnimatorStateInfo(0);
            return ((currentAnimatorStateInfo.fullPathHash == base.parryAttack_State) || (currentAnimatorStateInfo.fullPathHash == this.parry_State));
        }

        /// <summary>
        /// For a player who is not AI-driven, three commands are intercepted. AI input and every
        /// other command go straight to the base.
        /// </summary>
        public override void SetCommand(Vector3 vel, Command cmd)
        {
            if (!base.useAI)
            {
                switch (cmd)
                {
                    case Command.None:
                        // A None command while guarding clears the guard command, then falls
                        // through to the base call.
                        if (base.curCommand == Command.Guard)
                        {
                            base.ClearCommand();
                        }
                        break;

                    case Command.Evade:
                        // Evade returns without calling the base. It only stores the direction and
                        // command for QuickEvade to apply at the next open window.
                        base.ReserveCommand(vel, cmd);
                        return;

                    case Command.Guard:
                        // The velocity is stored on every Guard call so that UpdateGuard can
                        // steer. The reservation is made only when curCommand is not already
                        // Guard, so repeated Guard calls while guarding only update the velocity.
                        base.velocity = vel;
                        if (base.curCommand != Command.Guard)
                        {
                            base.ReserveCommand(vel, cmd);
                        }
                        return;
                }
            }
            base.SetCommand(vel, cmd);
        }
    }
}
