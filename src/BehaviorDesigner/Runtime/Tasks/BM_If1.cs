/*
 * An if/else composite: when the inherited conditions pass it runs the first child, otherwise the
 * second, and it finishes after a single child has executed.
 */
using System;

namespace BehaviorDesigner.Runtime.Tasks
{
    using System;

    [TaskIcon("{SkinColor}SelectorIcon.png")]
    [System.Serializable]
    [HelpURL("http://www.opsive.com/assets/BehaviorDesigner/documentation.php?id=25")]
    public class BM_If1 : BM_NeedsBase
    {
        private TaskStatus loopStatus = TaskStatus.Inactive;

        public override void OnStart() {

            base.OnStart();
        }

        /// <summary>
        /// Re-evaluates the conditions on every call, so the chosen branch can change between
        /// checks.
        /// </summary>
        public override int CurrentChildIndex()
        {
            return base.CanExecute() ? 0 : 1;
        }

        public override TaskStatus OnUpdate()
        {
            return loopStatus;
        }

        public override bool CanExecute()
        {            
            bool canRun = base.CanExecute();           
            // With two or more children the node can always run, since the second child is the
            // else branch; a lone child still needs the conditions to pass.
            if (children.Count > 1)
            {
                canRun = true;
            }
            
            return canRun  && loopStatus != TaskStatus.Success;
        }

        public override void OnChildExecuted(TaskStatus childStatus)
        {            
            currentChildIndex++;
            loopStatus = TaskStatus.Success;
        }

        public override void OnConditionalAbort(int childIndex)
        {            
            currentChildIndex = childIndex;
            executionStatus = TaskStatus.Inactive;
        }

        public override void OnEnd()
        {
            base.OnEnd();
            executionStatus = TaskStatus.Inactive;
            loopStatus = TaskStatus.Inactive;
            currentChildIndex = 0;
        }
    }
}
