/*
 * Evaluates one condition for an AI-controlled character. CanExecute picks the quantity named by
 * Needs (distance, angle, health, status, game process, counts and so on) and reduces it to a
 * float. CompareValue then tests that float against Value with the Compare operator. Flag-like
 * needs become 0 or 1 before the comparison, and several cases return false outright when there is
 * no target. The owning BM_NeedsBase builds one instance per condition slot and supplies the
 * TrueCount read by TRUE_COUNT, while GetStatus maps a controller's current animator state to a
 * STATUS number for the status needs.
 */
namespace BehaviorDesigner.Runtime.Tasks
{
    using UnityEngine;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class BM_Determine
    {
        /// <summary>
        /// Numbers GetStatus returns for MY_STATUS and TARGET_STATUS, so Value must use them:
        /// implicit numbering makes HIT_1 equal 1 through EXPLODE equal 9, IDLE is 101 and MOVE
        /// follows as 102.
        /// </summary>
        private enum STATUS
        {
            NONE = 0,
            HIT_1,
            HIT_2,
            HIT_3,
            STUN,
            USE_POTION,
            GROGGY,
            ATTACK,
            SKILL,
            EXPLODE,

            IDLE = 101,
            MOVE,

            GUARD = 103,
            GAZE = 104,
            ENCOUNTER = 105,
        }

        /// <summary>
        /// Radius handed to SearchAllEnemies by the NEAR_ENEMY_COUNT need.
        /// </summary>
        private const float DETECT_ENEMY_RADIUS = 10f;

        /// <summary>
        /// Condition triple: Needs chooses what is measured, Compare the operator and Value the
        /// right-hand side of the test in CompareValue.
        /// </summary>
        public NeedsNumeric Needs;
        public NeedsCompare Compare;
        public float Value;
        protected Ire.AIController aiController;
        /// <summary>
        /// Owning composite; only read for its TrueCount.
        /// </summary>
        protected BM_NeedsBase parent;
        protected DateTime coolTimeTimer = DateTime.Now.AddMinutes(-60);
        /// <summary>
        /// Copied from the controller's behavior tree at construction and read only for the Stance
        /// parameter when hasStance is set.
        /// </summary>
        protected Animator animator;
        /// <summary>
        /// True for guard monster animations or guard item types; it gates the MY_STANCE read.
        /// </summary>
        protected bool hasStance = false;

        private BM_BehaviorTree _behaviorTree;
        /// <summary>
        /// Looked up lazily from the controller's GameObject on first use and then cached; it needs
        /// aiController, which the parameterless constructor leaves null.
        /// </summary>
        private BM_BehaviorTree behaviorTree
        {
            get
            {
                if (_behaviorTree == null)
                {
                    _behaviorTree = aiController.GetComponent<BM_BehaviorTree>();
                }
                return _behaviorTree;
            }
        }
    

        public BM_Determine() { }

        /// <summary>
        /// _aiController is dereferenced here, so it must not be null; the stance check below runs
        /// only when CharacterAnimation exists.
        /// </summary>
        public BM_Determine(BM_NeedsBase _parent, Ire.AIController _aiController,
            NeedsNumeric needs, NeedsCompare compare, float value)
        {
            parent = _parent;
            Needs = needs;
            Compare = compare;
            Value = value;
            aiController = _aiController;
            animator = aiController.behaviorTree.animator;


            if (aiController.CharacterAnimation != null)
            {
                if (aiController.CharacterAnimation is Ire.GuardMonsterAnimation
                    || aiController.CharacterAnimation.itemType == BMNet.ItemType.Guard)
                {
                    hasStance = true;
                }
            }
        }
        /// <summary>
        /// Unity's float Range includes both ends, so results lie in 0 to 1 inclusive;
        /// RANDOM_FLOAT_1 and BM_Random compare against it.
        /// </summary>
        public static float GetRnd()
        {
            return UnityEngine.Random.Range(0f, 1f);
        }
        /// <summary>
        /// Resolving behaviorTree before the switch means every case, even NONE, requires
        /// aiController to be set.
        /// </summary>
        public bool CanExecute()
        {
            Ire.GameMgr gm = behaviorTree.GM;
            switch (Needs)
            {
                // No condition: always passes, like the default branch for needs not listed.
                case NeedsNumeric.NONE: { return true; }
                case NeedsNumeric.TARGET_DISTANCE:
                    { return CompareValue(aiController.GetTargetDistance()); }
                case NeedsNumeric.TARGET_ANGLE:
                    {
                        // With no target the need fails outright, whatever the operator, so even
                        // NOT_EQUAL returns false.
                        if (aiController.TargetController == null)
                            return false;

                        Vector3 toTarget = aiController.TargetController.CachedTransform.position -
                            aiController.CachedTransform.position;
                        float angle = behaviorTree.ConstAngle(aiController.CachedTransform.forward, toTarget);

                        return CompareValue(angle);
                    }
                case NeedsNumeric.TARGET_ANGLE_ABS:
                    {
                        if (aiController.TargetController == null)
                            return false;

                        Vector3 toTarget = aiController.TargetController.CachedTransform.position -
                            aiController.CachedTransform.position;
                        float angle = behaviorTree.ABSAngle(aiController.CachedTransform.forward, toTarget);

                        // The angle is doubled before comparing, so ABSAngle returning 30 is
                        // tested as 60 against Value.
                        return CompareValue(angle * 2);
                    }
                case NeedsNumeric.MY_ANGLE_FROM_TARGET_ABS:
                    {
                        if (aiController.TargetController == null)
                            return false;

                        // Reversed direction: the vector runs from the target to this controller
                        // and is measured against the target's facing.
                        Vector3 toTarget = aiController.CachedTransform.position -
                            aiController.TargetController.CachedTransform.position;
                        float angle = behaviorTree.ABSAngle(aiController.TargetController.CachedTransform.forward, toTarget);

                        return CompareValue(angle * 2);
                    }
                case NeedsNumeric.MY_ANGLE_FROM_PLAYER_ABS:
                    {
                        if (aiController.GetLocalPlayer() == null)
                            return false;

                        // Same test as above but against the local player, with the direction
                        // normalized.
                        Vector3 toTarget = (aiController.CachedTransform.position -
                            aiController.GetLocalPlayer().CachedTransform.position).normalized;


                        float angle = behaviorTree.ABSAngle(aiController.GetLocalPlayer().CachedTransform.forward, toTarget);

                        return CompareValue(angle * 2);
                    }
                case NeedsNumeric.MY_HP:
                    {
                        return CompareValue(aiController.HP.health);
                    }
                case NeedsNumeric.TARGET_HP:
                    {
                        return aiController.TargetController == null ?
                            false : CompareValue(aiController.TargetController.HP.health);
                    }
                case NeedsNumeric.MY_HP_PER:
                    {
                        // Zero or negative health reports 0 percent; otherwise health is scaled to
                        // a percentage of maxHealth.
                        float hp = aiController.HP.health <= 0 ? 0 : (aiController.HP.health / aiController.HP.maxHealth) * 100;
                        return CompareValue(hp);
                    }
                case NeedsNumeric.TARGET_HP_PER:
                    {
                        // Unlike MY_HP_PER there is no clamp at zero for the target.
                        return aiController.TargetController == null ? false
                            : CompareValue((aiController.TargetController.HP.health / aiController.TargetController.HP.maxHealth) * 100);
                    }
                case NeedsNumeric.RANDOM_FLOAT_1:
                    {
                        float random = GetRnd();
                        return CompareValue(random);
                    }
                case NeedsNumeric.AM_I_FRIEND:
                    {
                        // Yields 1 when TeamType is the enum's default value and 0 for any other
                        // team.
                        return CompareValue(aiController.TeamType != default(Ire.TEAM_TYPE) ? 0 :
                                1);
                    }
                case NeedsNumeric.FOUND_TARGET:
                    {
                        // No target counts as 0, so a test such as EQUAL 0 passes.
                        if (aiController.TargetController == null)
                            return CompareValue(0);

                        float distance = aiController.GetTargetDistance();
                        // 1 when the target is within DetectDistance, boundary included.
                        int canAttack = !(distance <= aiController.DetectDistance) ? 0 : 1;
                        return CompareValue(canAttack);
                    }
                case NeedsNumeric.PLAYER_DISTANCE:
                    {
                        // A missing local player reads as distance 0, so for example LESS with
                        // Value 5 passes.
                        if (aiController.GetLocalPlayer() == null)
                            return CompareValue(0);

                        float distance = Ire.Util.GetDistanceBetweenController(aiController, aiController.GetLocalPlayer());
                        return CompareValue(distance);
                    }
                case NeedsNumeric.MY_LEVEL:
                    {
                        return CompareValue(aiController.Level);
                    }
                case NeedsNumeric.TARGET_LEVEL:
                    {
                        return CompareValue(
                            aiController.TargetController == null ? 0 :
                            aiController.TargetController.Level);
                    }
                case NeedsNumeric.MY_STATUS:
                    {
                        return CompareValue(GetStatus(aiController));
                    }
                case NeedsNumeric.TARGET_STATUS:
                    {
                        // Only AI-controlled targets have a status; any other target, or none,
                        // reads as 0, the same number as STATUS.NONE.
                        Ire.AIController target = aiController.TargetController as Ire.AIController;
                        return CompareValue(target == null ? 0 :
                            GetStatus(target));
                    }
                case NeedsNumeric.TARGET_IS_CHARACTER:
                    {
                        // No target fails outright; otherwise comrade and player targets count as
                        // 1 and everything else as 0.
                        if (aiController.TargetController != null)
                        {
                            return CompareValue(
                                aiController.TargetController == null ? 0 :
                                    ((aiController.TargetController is Ire.ComradeController ||
                                    aiController.TargetController is Ire.PlayerController) ? 1 : 0));
                        }
                        return false;
                    }
                case NeedsNumeric.MY_STANCE:
                    {
                        float useSkillTime = 0;
                        if (hasStance)
                        {
                            // Only stance-capable characters read the animator parameter; others
                            // are compared as 0.
                            useSkillTime = animator.GetFloat("Stance");
                        }
                        return CompareValue(useSkillTime);
                    }
                case NeedsNumeric.IS_GAME_END:
                    {                        
                        // 1 once CurProcess has reached WaitEnd or any later value in the enum's
                        // order.
                        return CompareValue(gm.CurProcess >= Ire.GameMgr.GameProcess.WaitEnd ? 1 : 0); 
                    }

                case NeedsNumeric.GAME_PROCESS:
                    {                        
                        return CompareValue((int)gm.CurProcess);
                    }

                case NeedsNumeric.TRUE_COUNT:
                    {                        
                        // Counts how often the parent's AND-mode check has passed since the last
                        // behavior reset.
                        return CompareValue(parent.TrueCount);
                    }

                case NeedsNumeric.MY_STAMINA:
                    {
                        float stamina = aiController.Stamina.stamina;
                        return CompareValue(stamina);
                    }

                case NeedsNumeric.SKILL_ENABLE:
                    {
                        float skillEnable = (!behaviorTree.IsSkillReady) ? 0 : 1;
                        return CompareValue(skillEnable);
                    }

                case NeedsNumeric.NEAR_ENEMY_COUNT:
                    {
                        // Duplicate entries are dropped by grouping on hash code and keeping the
                        // first of each group.
                        List<Ire.MoveController> entities =
                            behaviorTree.SearchAllEnemies(DETECT_ENEMY_RADIUS).GroupBy(x => x.GetHashCode()).Select(x => x.First()).ToList();

                        // Only enabled MonsterController entries count toward the total.
                        List<Ire.MoveController> entityToRemoves = entities.FindAll(x => x.enabled && x is Ire.MonsterController);

                        float enemyCount = entityToRemoves.Count;

                        return CompareValue(enemyCount);
                    }

                case NeedsNumeric.POTION_COUNT:
                    {
                        // 물약 갯수 확인한다.            
                        float potionCount = gm.Recovery;
                        return CompareValue(potionCount);
                    }

                case NeedsNumeric.TARGET_DEFENSE_POWER:
                    {
                        // No target fails outright, as does the attack power case below.
                        if (aiController.TargetController == null)
                            return false;

                        float defPower = aiController.TargetController.GetDefensePower();
                        return CompareValue(defPower);

                    }

                case NeedsNumeric.TARGET_ATTACK_POWER:
                    {
                        if (aiController.TargetController == null)
                            return false;

                        float atkPower = aiController.TargetController.GetAttackPower();
                        return CompareValue(atkPower);
                    }

                case NeedsNumeric.TARGET_IS_TARGET_ME:
                    {
                        // 1 only when the target's own target is this controller; no target counts
                        // as 0.
                        if (aiController.TargetController == null)
                            return CompareValue(0);

                        bool isTargetMe = aiController.TargetController.TargetController == aiController;
                        return CompareValue(isTargetMe ? 1 : 0);

                    }

                case NeedsNumeric.TARGET_IS_BOSS:
                    {
                        if (aiController.TargetController == null)
                            return CompareValue(0);

                        return CompareValue((aiController.TargetController is Ire.BossController) ? 1 : 0);

                    }

                case NeedsNumeric.TARGET_MON_INDEX:
                    {
                        // Indices with fewer than three digits, or targets that are not monsters,
                        // read as 0; otherwise the last two digits are dropped, so 12345 becomes
                        // 123.
                        if (aiController.TargetController == null || !(aiController.TargetController is Ire.MonsterController) ||
                            (aiController.TargetController as Ire.MonsterController).MonsterIndex.ToString().Length < 3)
                            return CompareValue(0);

                        string str = (aiController.TargetController as Ire.MonsterController).MonsterIndex.ToString();                        
                        return CompareValue(GlobalParser.ParseInt(str.Substring(0, (str.Length - 2))));

                    }

                case NeedsNumeric.FATAL_TARGET:
                    {                        
                        return CompareValue(behaviorTree.FatalTarget ? 1 : 0);

                    }


                // Needs not handled here pass, including LOOP_COUNT, which the parent evaluates
                // itself.
                default: { return true; }
            }
        }
        /// <summary>
        /// Applies Compare with srcValue on the left: LESS_OR_EQUAL with Value 50 gives true for 50
        /// and false for 50.5. EQUAL and NOT_EQUAL use exact float equality, and an unknown
        /// operator returns false.
        /// </summary>
        public bool CompareValue(float srcValue)
        {
            switch (Compare)
            {
                case NeedsCompare.EQUAL: { return (srcValue == Value) ? true : false; }
                case NeedsCompare.LESS: { return (srcValue < Value) ? true : false; }
                case NeedsCompare.LESS_OR_EQUAL: { return (srcValue <= Value) ? true : false; }
                case NeedsCompare.BIGGER: { return (srcValue > Value) ? true : false; }
                case NeedsCompare.BIGGER_OR_EQUAL: { return (srcValue >= Value) ? true : false; }
                case NeedsCompare.NOT_EQUAL: { return (srcValue != Value) ? true : false; }
                default: { return false; }
            }
        }

        /// <summary>
        /// Walks an if-else chain over the base layer's animator state, with the first match
        /// winning, and returns the STATUS number as int; the parameter shadows the field, and
        /// CharacterAnimation must be non-null.
        /// </summary>
        private int GetStatus(Ire.AIController aiController)
        {

            STATUS statusEnum = STATUS.NONE;


            // A missing animator is treated as idle.
            if (aiController.CharacterAnimation.animator == null)
                return (int)STATUS.IDLE;

            AnimatorStateInfo stateInfo = aiController.CharacterAnimation.animator.GetCurrentAnimatorStateInfo(0);
            float speed = aiController.CharacterAnimation.animator.GetFloat("Speed");

            // Idle only counts when Speed is exactly 0; an idle state with nonzero Speed falls
            // through to the later checks and can become MOVE.
            if ((stateInfo.fullPathHash == BM_BehaviorTree.idle_State) && (speed == 0))
            {
                statusEnum = STATUS.IDLE;
            }
            else if (stateInfo.fullPathHash == BM_BehaviorTree.hit1_State)
            {
                statusEnum = STATUS.HIT_1;
            }
            else if (stateInfo.fullPathHash == BM_BehaviorTree.hit2_State)
            {
                statusEnum = STATUS.HIT_2;
            }
            else if (stateInfo.fullPathHash == BM_BehaviorTree.hit3_State)
            {
                statusEnum = STATUS.HIT_3;
            }
            else if (stateInfo.fullPathHash == BM_BehaviorTree.stunHash_state)
            {
                statusEnum = STATUS.STUN;
            }
            else if (stateInfo.fullPathHash == BM_BehaviorTree.Groggy2_State)
            {
                statusEnum = STATUS.GROGGY;
            }
            else if (stateInfo.fullPathHash == BM_BehaviorTree.usePortion_State)
            {
                statusEnum = STATUS.USE_POTION;
            }
            else if ((stateInfo.fullPathHash == BM_BehaviorTree.skill1_state) ||
                (stateInfo.fullPathHash == BM_BehaviorTree.skill2_state) ||
                (stateInfo.fullPathHash == BM_BehaviorTree.skill3_state) ||
                (stateInfo.fullPathHash == BM_BehaviorTree.skill4_state) ||
                (stateInfo.fullPathHash == BM_BehaviorTree.skill5_state) ||
                (stateInfo.fullPathHash == BM_BehaviorTree.skill6_state) ||
                (stateInfo.fullPathHash == BM_BehaviorTree.charge_state))
            {
                // Skill and charge states count as SKILL only in the first 30 percent of
                // normalized time; after that this branch has still matched, so the result stays
                // NONE.
                if (stateInfo.normalizedTime < 0.3f)
                {
                    statusEnum = STATUS.SKILL;
                }
            }
            else if (stateInfo.fullPathHash == BM_BehaviorTree.explode_State)
            {
                statusEnum = STATUS.EXPLODE;
            }
            else if (stateInfo.fullPathHash == BM_BehaviorTree.guard_state)
            {
                statusEnum = STATUS.GUARD;
            }
            else if(aiController.behaviorTree != null && aiController.behaviorTree.IsGazing)
            {
                statusEnum = STATUS.GAZE;
            }
            else if (stateInfo.fullPathHash == BM_BehaviorTree.encounter_State)
            {
                statusEnum = STATUS.ENCOUNTER;
            }
            else if ((speed > 0) || (aiController.Speed != Vector3.zero))
            {
                statusEnum = STATUS.MOVE;
            }            
            else if (stateInfo.normalizedTime < 0.3f)
            {
                statusEnum = STATUS.ATTACK;
            }


            return (int)statusEnum;
        }

    }
}
