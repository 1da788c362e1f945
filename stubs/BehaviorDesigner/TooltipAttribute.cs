// Stand-in for BehaviorDesigner.Runtime.Tasks.TooltipAttribute (Behavior Designer): the editor tooltip of a task's field.
using System;

namespace BehaviorDesigner.Runtime.Tasks
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	public class TooltipAttribute : Attribute
	{
		readonly string tooltip;

		public TooltipAttribute(string tooltip)
		{
			this.tooltip = tooltip;
		}
	}
}
