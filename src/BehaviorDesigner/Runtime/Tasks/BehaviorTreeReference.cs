using UnityEngine;

// This wrapper is required because tasks will not show up in the task inspector due to being generic
namespace BehaviorDesigner.Runtime.Tasks 
{
    /// <summary>
    /// Adds no members. All behaviour is inherited from BehaviorReference, and this concrete class
    /// only carries the task attributes.
    /// </summary>
    [TaskDescription("Behavior Tree Reference allows you to run another behavior tree within the current behavior tree.")]
    [TaskIcon("BehaviorTreeReferenceIcon.png")]
    [HelpURL("http://www.opsive.com/assets/BehaviorDesigner/documentation.php?id=53")]
    public class BehaviorTreeReference : BehaviorReference { }
}
