using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    /// <summary>
    /// Runs its children in order, but only if a draw made at start passes; otherwise it runs
    /// nothing. It stops after a child fails.
    /// </summary>
    [TaskIcon("{SkinColor}RandomSelectorIcon.png")]
    [HelpURL("http://www.opsive.com/assets/BehaviorDesigner/documentation.php?id=25")]
    public class BM_Random : Composite, ITask
    {
       private int currentChildIndex = 0;
        private TaskStatus executionStatus = TaskStatus.Inactive;
        private Task parentTask;
        /// <summary>
        /// A probability in [0, 1]. Because draws are inclusive, 1 always runs, and 0 runs only
        /// when the draw is exactly 0.
        /// </summary>
        public float value = 0.5f;

        private bool isRun = true;

        public override void OnStart()
        {
            base.OnStart();
            // Drawn once per start, so a rejection lasts until the task starts again.
            isRun = BM_Determine.GetRnd() <= value ? true : false;
        }

        /// <summary>
        /// Every child must implement ITask; otherwise the cast below throws during awake.
        /// </summary>
        public override void OnAwake()
        {
            base.OnAwake();

            // Store the parents of the child tasks. This allows the child task to inform the parent when it's work is finished.
            children.ForEach(task => {
                ((ITask) task).SetParent(this);
            });
        }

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

            if (isRun == false)
            {
                // A skipped run is reported as Success, not Failure.
                executionStatus = TaskStatus.Success;
            }

            return isRun && currentChildIndex < children.Count && executionStatus != TaskStatus.Failure;
        }

        // <summary>
        // A child has finished executing.
        // </summary>
        // <param name="childIndex">The index of the child task that finished executing.</param>
        // <param name="childStatus">The returned status of the child.</param>
        public override void OnChildExecuted(TaskStatus childStatus)
        {
            currentChildIndex++;
            executionStatus = childStatus;
        }

        // <summary>
        // Reset the internal variables.
        // </summary>
        public override void OnEnd()
        {
            executionStatus = TaskStatus.Inactive;
            currentChildIndex = 0;
        }

        // <summary>
        // Gets the encapsulating parent task.
        // </summary>
        // <returns>The encapsulating parent task.</returns>
        public Task GetParent()
        {
            return parentTask;
        }
        
        // <summary>
        // Sets the encapsulating parent task.
        // </summary>
        // <param name="parent">The encapsulating parent task.</param>
        public void SetParent(Task parent)
        {
            parentTask = parent;
        }

        // <summary>
        // Returns true if the task was successful.
        // </summary>
        // <returns>True if the task was successful.</returns>
        public bool IsSuccess()
        {
            // Reports whether another child can still run, not the outcome of earlier children.
            // After the last child it is false even if every child succeeded.
            return CanExecute();
        }
    }
}
