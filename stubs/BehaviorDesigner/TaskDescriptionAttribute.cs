// Stand-in for BehaviorDesigner.Runtime.Tasks.TaskDescriptionAttribute (Behavior Designer): the editor description of a task.
using System;

namespace BehaviorDesigner.Runtime.Tasks
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	public class TaskDescriptionAttribute : Attribute
	{
		readonly string description;

		public TaskDescriptionAttribute(string description)
		{
			this.description = description;
		}
	}
}
