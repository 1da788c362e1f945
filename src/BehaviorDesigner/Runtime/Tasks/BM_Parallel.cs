using UnityEngine;


namespace BehaviorDesigner.Runtime.Tasks
{
    [HelpURL("http://www.opsive.com/assets/BehaviorDesigner/documentation.php?id=27")]
    [TaskIcon("{SkinColor}ParallelIcon.png")]
    public class BM_Parallel : BM_Composite
    {
        /// <summary>
        /// Advances when a child starts, not when it completes.
        /// </summary>
        private int currentChildIndex;
        /// <summary>
        /// Sized to children.Count in OnAwake, and indexed by child index throughout.
        /// </summary>
        private TaskStatus[] executionStatus;

        // <summary>
        // Initialize the default variables.
        // </summary>
        public override void OnAwake()
        {
            executionStatus = new TaskStatus[children.Count];
        }
        
        // <summary>
        // The child has started running.
        // </summary>
        // <param name="childIndex">The index of the child task that started running.</param>
        public override void OnChildStarted(int childIndex)
        {
            // Move onto the next child that is able to run while the previous child has been started.
            currentChildIndex++;
            // Marked Running so that OverrideStatus waits for this child.
            executionStatus[childIndex] = TaskStatus.Running;
        }

        // <summary>
        // Can the parallel run multiple children at once?
        // </summary>
        // <returns>True if the parallel can run multiple children.</returns>
        public override bool CanRunParallelChildren() { return true; }

        // <summary>
        // Returns the index of the child that should be run.
        // </summary>
        // <returns></returns>
        public override int CurrentChildIndex()
        {
            return currentChildIndex;
        }

        // <summary>
        // Determines if the current child can run.
        // </summary>
        // <returns>True if the current child can be ran - the task that is currently being run or the task that needs to be ran.</returns>
        public override bool CanExecute()
        {
            // True until every child has been started; it does not wait for any of them to
            // complete.
            return currentChildIndex < children.Count;
        }
        
        // <summary>
        // A child has finished executing.
        // </summary>
        // <param name="childIndex">The index of the child task that finished executing.</param>
        // <param name="childStatus">The returned status of the child.</param>
        public override void OnChildExecuted(int childIndex, TaskStatus childStatus)
        {
            // Set the returned status in the execution status array.
            executionStatus[childIndex] = childStatus;
        }

        // <summary>
        // The Parallel has been ticked. Allow the immeditate child tasks to run. If all child nodes have returned then return success.
        // If not all nodes have returned yet return running. If any of the children fail return success.
        // </summary>
        // <param name="status">The status of the tree.</param>
        // <returns>Success if all of the children have returned or a child returns Failure, otherwise Running.</returns>
        public override TaskStatus OverrideStatus(TaskStatus status)
        {
            // Children that never started stay Inactive and count as returned. The first Failure
            // found ends the check immediately. For example, [Running, Failure] gives Success,
            // while [Success, Running] gives Running.
            var allChildrenReturned = true;
            for (int i = 0; i < executionStatus.Length; ++i)
            {
                // Return running if the child is still running.
                if (executionStatus[i] == TaskStatus.Running)
                {
                    allChildrenReturned = false;
                }
                else if (executionStatus[i] == TaskStatus.Failure) // Return success if any of the task returned failure.
                {
                    return TaskStatus.Success;
                }
            }

            // If all children have returned return success.
            return allChildrenReturned ? TaskStatus.Success : TaskStatus.Running;
        }

        // <summary>
        // Reset any variables to their starting values.
        // </summary>
        public override void OnEnd()
        {
            for (int i = 0; i < executionStatus.Length; ++i)
            {
                executionStatus[i] = TaskStatus.Inactive;
            }
            // Restarting begins again from the first child, with every status set back to
            // Inactive.
            currentChildIndex = 0;
        }
    }
}
