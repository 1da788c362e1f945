/*
 * Base composite that finds the BM_BehaviorTree on its own object on first use, records itself as
 * parent of each child at awake, and allows execution unless a subclass overrides CanExecute.
 * Every child must implement ITask, or the cast in OnAwake throws.
 */
using System;

namespace BehaviorDesigner
{
	namespace Runtime.Tasks
	{
		public abstract class BM_Composite : Composite, ITask
		{
			/// <summary>
			/// Seeded with the current second, so only 60 distinct seeds are possible.
			/// </summary>
			protected static Random rnd = new System.Random(System.DateTime.Now.Second);
			protected global::BM_BehaviorTree behaviorTree
			{
				get {
					if (_behaviorTree == null)
					{
						_behaviorTree = GetComponent<global::BM_BehaviorTree>();
					}
					return _behaviorTree;
				}
			}
			private global::BM_BehaviorTree _behaviorTree;

			private Task parentTask;

			public override void OnAwake()
			{
				base.OnAwake();
				children.ForEach(task => ((ITask)task).SetParent(this));
			}

			public override bool CanExecute()
			{
				return true;
			}

			public override void OnChildStarted(int childIndex)
			{
				base.OnChildStarted(childIndex);
			}

			public Task GetParent()
			{
				return parentTask;
			}

			public void SetParent (Task parent)
			{
				parentTask = parent;
			}

			public bool IsSuccess()
			{
				return CanExecute();
			}
		}
	}
}
