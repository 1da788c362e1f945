// Stand-in for BehaviorDesigner.Runtime.SharedString (Behavior Designer): a string variable a task shares with its tree.
namespace BehaviorDesigner.Runtime
{
	public class SharedString
	{
		public string Value { get; set; }

		public static implicit operator SharedString(string value)
		{
			return new SharedString { Value = value };
		}
	}
}
