/*
 * Defines a behavior tree action that never finishes by itself: OnUpdate reports Running on every
 * tick, so only an outside interruption or conditional abort ends it.
 */
namespace BehaviorDesigner.Runtime.Tasks
{
    [TaskDescription("Returns a TaskStatus of running. Will only stop when interrupted or a conditional abort is triggered.")]
    [TaskIcon("{SkinColor}IdleIcon.png")]
    [HelpURL("http://www.opsive.com/assets/BehaviorDesigner/documentation.php?id=112")]
    public class Idle : Action
    {
        // Always return running unless interrupted or aborted.
        public override TaskStatus OnUpdate()
        {
            return TaskStatus.Running;
        }
    }
}
