namespace BehaviorDesigner.Runtime.Tasks
{
    // <summary>
    // The sequence task runs its child tasks one after another, starting with the first task.
    // Each child is run once in order, whatever status it returns, until all children have been executed.
    // </summary>
     [TaskIcon("{SkinColor}SequenceIcon.png")]
     [HelpURL("http://www.opsive.com/assets/BehaviorDesigner/documentation.php?id=25")]
     public class BM_Sequence : BM_Composite
     {
         private int currentChildIndex = 0;
 
        // <summary>
         // Returns the index of the child task that should be run.
         // </summary>
         // <returns>The index of the child task that should be run.</returns>
         public override int CurrentChildIndex()
         {
             return currentChildIndex;
         }
 
         // <summary>
         // Whether the sequence task can be executed.
         // </summary>
         // <returns>True while not every child task has been executed.</returns>
         public override bool CanExecute()
         {
             // With no children this is false at once, so nothing runs.
             return currentChildIndex < children.Count;
         }
 
         // <summary>
         // A child task has finished its execution. Move on to the next child.
         // </summary>
         // <param name="childStatus">The status of the child task.</param>
         public override void OnChildExecuted(TaskStatus childStatus)
         {
             // The child's status is ignored, so a Failure does not stop the sequence.
             ++currentChildIndex;
         }

         // <summary>
         // The conditional task has aborted.
         // </summary>
         // <param name="childIndex">The index of the child task that was running while the abort occurred.</param>
         public override void OnConditionalAbort(int childIndex)
         {
             // Resumes from the aborting child; children before it are not run again.
             currentChildIndex = childIndex;
         }
 
         // <summary>
         // The sequence task has ended. Reset the internal variables.
         // </summary>
         public override void OnEnd()
         {
             currentChildIndex = 0;
         }
     }
}
