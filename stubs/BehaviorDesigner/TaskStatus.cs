// Stand-in for BehaviorDesigner.Runtime.Tasks.TaskStatus (Behavior Designer): what a task returns from a tick.
namespace BehaviorDesigner.Runtime.Tasks
{
	public enum TaskStatus
	{
		Inactive,
		Failure,
		Success,
		Running,
	}
}
