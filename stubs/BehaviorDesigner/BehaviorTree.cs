// Stand-in for BehaviorDesigner.Runtime.BehaviorTree (Behavior Designer): the component that holds and runs a behaviour tree (see Behavior).
namespace BehaviorDesigner.Runtime
{
	public class BehaviorTree : Behavior
	{
	}
}
