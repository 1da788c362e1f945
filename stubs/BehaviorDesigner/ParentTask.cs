// Stand-in for BehaviorDesigner.Runtime.Tasks.ParentTask (Behavior Designer): a task that runs child tasks in the order it decides.
using System.Collections.Generic;

namespace BehaviorDesigner.Runtime.Tasks
{
	public abstract class ParentTask : Task
	{
		protected internal List<Task> children = new List<Task>();

		/// <summary>The child that is running (a parent that runs one child at a time), -1 if none.</summary>
		internal int runningChild = -1;
		/// <summary>The children that are running (a parent that runs them in parallel).</summary>
		internal List<int> runningChildren = new List<int>();

		internal override Task Copy()
		{
			ParentTask copy = (ParentTask)base.Copy();
			copy.children = children.ConvertAll(child => child.Copy());
			copy.runningChild = -1;
			copy.runningChildren = new List<int>();
			return copy;
		}

		/// <summary>Builds the tree from code, as the editor would have.</summary>
		public void AddChild(Task child, int index)
		{
			children.Insert(index, child);
		}

		public virtual bool CanRunParallelChildren()
		{
			return false;
		}

		/// <summary>The child to run next.</summary>
		public virtual int CurrentChildIndex()
		{
			return 0;
		}

		/// <summary>Whether the parent runs (another) child now.</summary>
		public virtual bool CanExecute()
		{
			return true;
		}

		public virtual void OnChildStarted(int childIndex)
		{
		}

		/// <summary>A child has finished (a parent that runs one child at a time).</summary>
		public virtual void OnChildExecuted(TaskStatus childStatus)
		{
		}

		/// <summary>A child has finished (a parent that runs its children in parallel).</summary>
		public virtual void OnChildExecuted(int childIndex, TaskStatus childStatus)
		{
		}

		/// <summary>The parent's own status, given the status its children ended with.</summary>
		public virtual TaskStatus OverrideStatus(TaskStatus status)
		{
			return status;
		}

		/// <summary>A conditional abort has moved the parent back to that child.</summary>
		public virtual void OnConditionalAbort(int childIndex)
		{
		}
	}
}
