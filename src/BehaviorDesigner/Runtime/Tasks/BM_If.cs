/*
 * Runs its children in order while the inherited conditions hold, stopping after all have run or
 * once a child returns Success; an abort resumes at the aborting child, and OnEnd rewinds to the
 * first child.
 */
using System;

namespace BehaviorDesigner.Runtime.Tasks
{
    [TaskIcon("{SkinColor}SelectorIcon.png")]
    [System.Serializable]
    [HelpURL("http://www.opsive.com/assets/BehaviorDesigner/documentation.php?id=25")]
    public class BM_If : BM_NeedsBase
    {
        public override int CurrentChildIndex()
        {
            return currentChildIndex;
        }

        public override bool CanExecute()
        {            
            bool canRun = base.CanExecute();

            return canRun && currentChildIndex < children.Count && executionStatus != TaskStatus.Success;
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
            currentChildIndex = 0;
        }
    }
}
