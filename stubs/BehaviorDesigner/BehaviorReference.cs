// Stand-in for BehaviorDesigner.Runtime.Tasks.BehaviorReference (Behavior Designer): a task standing for external trees chosen in the editor; none is referenced from code, so it succeeds at once.
namespace BehaviorDesigner.Runtime.Tasks
{
	public abstract class BehaviorReference : Action
	{
	}
}
