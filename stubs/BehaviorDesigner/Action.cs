// Stand-in for BehaviorDesigner.Runtime.Tasks.Action (Behavior Designer): the base of leaf tasks that do something.
namespace BehaviorDesigner.Runtime.Tasks
{
	public abstract class Action : Task
	{
	}
}
