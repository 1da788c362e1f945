using System;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    /// <summary>
    /// Picks one child at random on each start and runs it until it returns Success or Failure.
    /// </summary>
    [TaskIcon("{SkinColor}RandomSelectorIcon.png")]
    [System.Serializable]
    [HelpURL("http://www.opsive.com/assets/BehaviorDesigner/documentation.php?id=30")]
    public class BM_RandomSelector : Composite, ITask
    {
        private Task parentTask;
        [Tooltip("Seed the random number generator to make things easier to debug")]
        bool execute = true;
        /// <summary>
        /// -1 until the first pick; afterwards it holds the previous pick so the next one can
        /// differ.
        /// </summary>
        int curNode = -1;

        public override void OnStart()
        {
            SelectNode();
            execute = true;
        }

        void SelectNode()
        {
            // With two or more children it draws again until the result differs from the last
            // pick, so no child runs twice in a row. With one child, or with none, the index is 0.
            if (children.Count > 1)
            {
                int node = -1;
                do
                {
                    node = GetNextNode();
                } while (node == curNode);

                curNode = node;
            }
            else
            {
                curNode = 0;
            }
        }


        // <summary>
        // Returns the index of the child that should be run.
        // </summary>
        // <returns></returns>
        public override int CurrentChildIndex()
        {
            return curNode;
        }

        // <summary>
        // Determines if the current child can run.
        // </summary>
        // <returns>True if the current child can be ran - the task that is currently being run or the task that needs to be ran.</returns>
        public override bool CanExecute()
        {
            return execute;
        }

        // <summary>
        // A child has finished executing.
        // </summary>
        // <param name="childStatus">The returned status of the child.</param>
        public override void OnChildExecuted(TaskStatus childStatus)
        {
            switch (childStatus)
            {
                case TaskStatus.Running:
                    execute = true;
                    break;
                // An Inactive child triggers a fresh pick, and running continues.
                case TaskStatus.Inactive:
                    SelectNode();
                    execute = true;
                    break;
                case TaskStatus.Failure:
                case TaskStatus.Success:
                    execute = false;
                    break;
            }
        }

        private int GetNextNode()
        {
            // The integer Range excludes its upper bound, so results lie in 0 to Count-1.
            return UnityEngine.Random.Range(0, children.Count);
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
            // This is the execute flag, so it becomes false once any child returns Success or
            // Failure.
            return CanExecute();
        }
    }
}
