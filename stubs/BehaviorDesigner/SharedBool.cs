// Stand-in for BehaviorDesigner.Runtime.SharedBool (Behavior Designer): a bool variable a task shares with its tree.
namespace BehaviorDesigner.Runtime
{
	public class SharedBool
	{
		public bool Value { get; set; }

		public static implicit operator SharedBool(bool value)
		{
			return new SharedBool { Value = value };
		}
	}
}
