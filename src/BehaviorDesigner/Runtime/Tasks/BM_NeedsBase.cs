/*
 * Base for condition-gated composites: up to eight need/compare/value slots are each wrapped in a
 * BM_Determine on the first OnStart and checked by CanExecute. In AND mode every slot must pass,
 * then the inherited composite check runs and TrueCount grows on success; with OR set, the first
 * passing slot suffices. A slot whose need is LOOP_COUNT compares CurrentloopCount instead, which
 * this class's OnChildExecuted raises when the last child finishes. TrueCount survives OnEnd and
 * is cleared only by the tree's reset event, subscribed in OnAwake.
 */
namespace BehaviorDesigner.Runtime.Tasks
{
    using System;
    using Ire;
    using UnityEngine;

    [Serializable]
    public abstract class BM_NeedsBase : BM_Composite
    {      
        /// <summary>
        /// The defaults make slot one pass while CurrentloopCount is at most 1, that is, for the
        /// first run through the children only.
        /// </summary>
        public NeedsNumeric Needs = NeedsNumeric.LOOP_COUNT;
        public NeedsCompare Compare = NeedsCompare.LESS_OR_EQUAL;
        public float value = 1;

        /// <summary>
        /// Switches CanExecute from requiring every slot to accepting any one slot.
        /// </summary>
        public bool OR = false;

        /// <summary>
        /// Slots 2 to 8 are always evaluated too, so each must be set to something that passes in
        /// AND mode, or to something that fails in OR mode.
        /// </summary>
        public NeedsNumeric Needs2;
        public NeedsCompare Compare2;
        public float value2;

        public NeedsNumeric Needs3;
        public NeedsCompare Compare3;
        public float value3;

        public NeedsNumeric Needs4;
        public NeedsCompare Compare4;
        public float value4;

        public NeedsNumeric Needs5;
        public NeedsCompare Compare5;
        public float value5;

        public NeedsNumeric Needs6;
        public NeedsCompare Compare6;
        public float value6;

        public NeedsNumeric Needs7;
        public NeedsCompare Compare7;
        public float value7;

        public NeedsNumeric Needs8;
        public NeedsCompare Compare8;
        public float value8;


        /// <summary>
        /// Built once from the slot fields on the first OnStart; later changes to those fields are
        /// not picked up.
        /// </summary>
        protected BM_Determine determine;
        protected BM_Determine determine2;
        protected BM_Determine determine3;
        protected BM_Determine determine4;
        protected BM_Determine determine5;
        protected BM_Determine determine6;
        protected BM_Determine determine7;
        protected BM_Determine determine8;

        /// <summary>
        /// Index of the next child, advanced in OnChildExecuted and rewound by subclasses.
        /// </summary>
        protected int currentChildIndex = 0;
        /// <summary>
        /// Starts at 1 and rises by one per completed pass over all children; OnEnd sets it back to
        /// 1.
        /// </summary>
        protected int CurrentloopCount = 1;
        /// <summary>
        /// Status of the last finished child, read by subclasses to stop after a success.
        /// </summary>
        protected TaskStatus executionStatus = TaskStatus.Inactive;

        /// <summary>
        /// Number of times the AND-mode check has fully passed; read by the TRUE_COUNT need.
        /// </summary>
        public int TrueCount = 0;

        protected BM_NeedsBase() : base()
        {
        }

        /// <summary>
        /// Subscribes to the tree's reset, so TrueCount is cleared there rather than in OnEnd.
        /// </summary>
        public override void OnAwake() {

            base.OnAwake();                       
            behaviorTree.OnBehaviorReset += new OnReset( behaviorTree_OnBehaviorReset);
        }

        public override void OnStart()
        {

            base.OnStart();

            
            // The null check keeps the determines from being rebuilt on every start, which would
            // also re-run their stance detection.
            if (determine == null)
            {
                determine = new BM_Determine(this, behaviorTree.aiController,
                Needs, Compare, value);

                determine2 = new BM_Determine(this, behaviorTree.aiController,
                Needs2, Compare2, value2);

                determine3 = new BM_Determine(this, behaviorTree.aiController,
                Needs3, Compare3, value3);

                determine4 = new BM_Determine(this, behaviorTree.aiController,
                Needs4, Compare4, value4);

                determine5 = new BM_Determine(this, behaviorTree.aiController,
                Needs5, Compare5, value5);

                determine6 = new BM_Determine(this, behaviorTree.aiController,
                Needs6, Compare6, value6);

                determine7 = new BM_Determine(this, behaviorTree.aiController,
                Needs7, Compare7, value7);

                determine8 = new BM_Determine(this, behaviorTree.aiController,
                Needs8, Compare8, value8);
            }
        }

        /// <summary>
        /// Reset handler; the object argument is ignored.
        /// </summary>
        void behaviorTree_OnBehaviorReset(object o)
        {            
            TrueCount = 0;
        }

        /// <summary>
        /// Returns whether the node may run its current child; slots are tested in order from 1 to
        /// 8, and evaluation stops at the first deciding slot.
        /// </summary>
        public override bool CanExecute()
        {
            if (OR == false)
            {
                bool canRun = true;
                if (Needs != NeedsNumeric.LOOP_COUNT)
                {
                    canRun = determine.CanExecute();
 
                }
                else
                {
                    // Loop slots compare the pass count: with LESS_OR_EQUAL and value 2, passes 1
                    // and 2 succeed and the third fails.
                    canRun = determine.CompareValue(CurrentloopCount);
                }
                if (canRun == false)
                {
                    return false;
                }
                if (Needs2 != NeedsNumeric.LOOP_COUNT)
                {
                    canRun = determine2.CanExecute();
                }
                else
                {
                    canRun = determine2.CompareValue(CurrentloopCount);
                }
                if (canRun == false)
                {
                    return false;
                }
                if (Needs3 != NeedsNumeric.LOOP_COUNT)
                {
                    canRun = determine3.CanExecute();
                }
                else
                {
                    canRun = determine3.CompareValue(CurrentloopCount);
                }
                if (canRun == false)
                {
                    return false;
                }
                if (Needs4 != NeedsNumeric.LOOP_COUNT)
                {
                    canRun = determine4.CanExecute();
                }
                else
                {
                    canRun = determine4.CompareValue(CurrentloopCount);
                }
                if (canRun == false)
                {
                    return false;
                }
                if (Needs5 != NeedsNumeric.LOOP_COUNT)
                {
                    canRun = determine5.CanExecute();
                }
                else
                {
                    canRun = determine5.CompareValue(CurrentloopCount);
                }
                if (canRun == false)
                {
                    return false;
                }
                if (Needs6 != NeedsNumeric.LOOP_COUNT)
                {
                    canRun = determine6.CanExecute();
                }
                else
                {
                    canRun = determine6.CompareValue(CurrentloopCount);
                }
                if (canRun == false)
                {
                    return false;
                }
                if (Needs7 != NeedsNumeric.LOOP_COUNT)
                {
                    canRun = determine7.CanExecute();
                }
                else
                {
                    canRun = determine7.CompareValue(CurrentloopCount);
                }
                if (canRun == false)
                {
                    return false;
                }
                if (Needs8 != NeedsNumeric.LOOP_COUNT)
                {
                    canRun = determine8.CanExecute();
                }
                else
                {
                    canRun = determine8.CompareValue(CurrentloopCount);
                }

                if (canRun == false)
                {
                    return false;
                }

                // The inherited composite check runs only after all eight slots pass, and
                // TrueCount grows only when that check also passes.
                canRun = base.CanExecute();
                TrueCount += canRun == false ? 0 : 1;
                return canRun;
               
            }
            else
            {
                // OR mode: any passing slot returns true at once, skipping the inherited check and
                // leaving TrueCount unchanged.
                if (Needs != NeedsNumeric.LOOP_COUNT)
                {
                    if (determine.CanExecute())
                    {
                        return true;
                    }
                }
                if (Needs == NeedsNumeric.LOOP_COUNT && determine.CompareValue(CurrentloopCount))
                {
                    return true;
                }



                if (Needs2 != NeedsNumeric.LOOP_COUNT)
                {
                    if (determine2.CanExecute())
                    {
                        return true;
                    }
                }
                if (Needs2 == NeedsNumeric.LOOP_COUNT && determine2.CompareValue(CurrentloopCount))
                {
                    return true;
                }



                if (Needs3 != NeedsNumeric.LOOP_COUNT)
                {
                    if (determine3.CanExecute())
                    {
                        return true;
                    }
                }
                if (Needs3 == NeedsNumeric.LOOP_COUNT && determine3.CompareValue(CurrentloopCount))
                {
                    return true;
                }



                if (Needs4 != NeedsNumeric.LOOP_COUNT)
                {
                    if (determine4.CanExecute())
                    {
                        return true;
                    }
                }
                if (Needs4 == NeedsNumeric.LOOP_COUNT && determine4.CompareValue(CurrentloopCount))
                {
                    return true;
                }



                if (Needs5 != NeedsNumeric.LOOP_COUNT)
                {
                    if (determine5.CanExecute())
                    {
                        return true;
                    }
                }
                if (Needs5 == NeedsNumeric.LOOP_COUNT && determine5.CompareValue(CurrentloopCount))
                {
                    return true;
                }



                if (Needs6 != NeedsNumeric.LOOP_COUNT)
                {
                    if (determine6.CanExecute())
                    {
                        return true;
                    }
                }
                if (Needs6 == NeedsNumeric.LOOP_COUNT && determine6.CompareValue(CurrentloopCount))
                {
                    return true;
                }



                if (Needs7 != NeedsNumeric.LOOP_COUNT)
                {
                    if (determine7.CanExecute())
                    {
                        return true;
                    }
                }
                if (Needs7 == NeedsNumeric.LOOP_COUNT && determine7.CompareValue(CurrentloopCount))
                {
                    return true;
                }



                if (Needs8 != NeedsNumeric.LOOP_COUNT)
                {
                    if (determine8.CanExecute())
                    {
                        return true;
                    }
                }
                if (Needs8 == NeedsNumeric.LOOP_COUNT && determine8.CompareValue(CurrentloopCount))
                {
                    return true;
                }
            }
            // Reached only in OR mode, when no slot passed.
            return false;
        }

        /// <summary>
        /// Bumps the loop count only when the child that finished is the last one: with three
        /// children, finishing index 2 moves CurrentloopCount from 1 to 2 before the index steps to
        /// 3.
        /// </summary>
        public override void OnChildExecuted(TaskStatus childStatus)
        {
            CurrentloopCount += currentChildIndex == children.Count - 1 ? 1 : 0;
            currentChildIndex++;
            executionStatus = childStatus;
        }

        /// <summary>
        /// Restores the loop count but leaves currentChildIndex, TrueCount and executionStatus to
        /// subclasses and the reset event.
        /// </summary>
        public override void OnEnd()
        {
            base.OnEnd();
            CurrentloopCount = 1;
        }
    }
}
