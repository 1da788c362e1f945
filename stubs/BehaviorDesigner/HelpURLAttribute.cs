// Stand-in for BehaviorDesigner.Runtime.Tasks.HelpURLAttribute (Behavior Designer): the documentation page of a task.
using System;

namespace BehaviorDesigner.Runtime.Tasks
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	public class HelpURLAttribute : Attribute
	{
		readonly string url;

		public HelpURLAttribute(string url)
		{
			this.url = url;
		}
	}
}
