// Stand-in for BehaviorDesigner.Runtime.Tasks.TaskIconAttribute (Behavior Designer): the editor icon of a task.
using System;

namespace BehaviorDesigner.Runtime.Tasks
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	public class TaskIconAttribute : Attribute
	{
		readonly string iconPath;

		public TaskIconAttribute(string iconPath)
		{
			this.iconPath = iconPath;
		}
	}
}
