// Stand-in for BehaviorDesigner.Runtime.Tasks.Composite (Behavior Designer): the base of sequences, selectors and parallels.
namespace BehaviorDesigner.Runtime.Tasks
{
	public abstract class Composite : ParentTask
	{
	}
}
