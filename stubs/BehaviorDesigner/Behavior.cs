// Stand-in for BehaviorDesigner.Runtime.Behavior (Behavior Designer): runs a tree of tasks set from code (RootTask), ticked once a frame by the BehaviorManager; a copy of the component gets its own copy of the tree.
using System.Collections.Generic;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
	/// <summary>
	/// The tree is the RootTask and the children added to its parent tasks (ParentTask.AddChild). Enabling the
	/// behaviour gives every task its gameObject and calls OnAwake once; each tick then runs the tree from the root:
	/// a task gets OnStart when it begins, OnUpdate each tick until it returns other than Running, then OnEnd; a
	/// parent runs the child CurrentChildIndex names while CanExecute, is told OnChildStarted/OnChildExecuted, and
	/// ends with OverrideStatus of its children's status. A running child is resumed on the next tick, and a child
	/// runs at most once a tick. A finished tree starts over on the next tick if RestartWhenComplete, else the
	/// behaviour stops.
	/// </summary>
	public abstract class Behavior : MonoBehaviour
	{
		// The tree as the component stores it: a copy of the component (Instantiate) loads its own tasks from it.
		[System.Serializable]
		class BehaviorSource
		{
			public Task root;
			public int owner;
		}

		[SerializeField] BehaviorSource source = new BehaviorSource();
		Task rootTask
		{
			get
			{
				if (source.owner != GetInstanceID())
					source = new BehaviorSource { root = source.root == null ? null : source.root.Copy(), owner = GetInstanceID() };
				return source.root;
			}
			set
			{
				source = new BehaviorSource { root = value, owner = GetInstanceID() };
			}
		}
		bool awoken;
		bool started;
		bool enabledBehavior;
		bool paused;
		bool pausedByDisable;
		/// <summary>Changes whenever the behaviour starts, stops, pauses or resumes, so a tick in progress stops there.</summary>
		int generation;

		public bool StartWhenEnabled { get; set; } = true;
		public bool PauseWhenDisabled { get; set; }
		public bool RestartWhenComplete { get; set; }

		/// <summary>The root of the tree (what the editor would have serialized).</summary>
		public Task RootTask
		{
			get { return rootTask; }
			set
			{
				bool wasEnabled = enabledBehavior;
				if (wasEnabled)
					DisableBehavior(false);
				rootTask = value;
				awoken = false;
				if (wasEnabled)
					EnableBehavior();
			}
		}

		/// <summary>Starts the tree, or resumes it if it was paused.</summary>
		public void EnableBehavior()
		{
			if (paused)
			{
				paused = false;
				pausedByDisable = false;
				generation++;
				if (rootTask != null)
					Pause(rootTask, false);
				return;
			}
			if (enabledBehavior)
				return;

			if (!awoken && rootTask != null)
			{
				awoken = true;
				List<Task> tasks = new List<Task>();
				Collect(rootTask, tasks);
				foreach (Task task in tasks)
					task.Bind(this);
				foreach (Task task in tasks)
					task.OnAwake();
			}
			enabledBehavior = true;
			generation++;
			BehaviorManager.Add(this);
		}

		/// <summary>Pauses the tree where it is (pause), or stops it, ending the tasks that run.</summary>
		public void DisableBehavior(bool pause)
		{
			if (!enabledBehavior)
				return;

			if (pause)
			{
				if (paused)
					return;
				paused = true;
				generation++;
				if (rootTask != null)
					Pause(rootTask, true);
				return;
			}

			enabledBehavior = false;
			paused = false;
			pausedByDisable = false;
			generation++;
			BehaviorManager.Remove(this);
			if (rootTask != null)
				End(rootTask);
		}

		protected void Start()
		{
			started = true;
			if (StartWhenEnabled)
				EnableBehavior();
		}

		protected void OnEnable()
		{
			if (pausedByDisable)
				EnableBehavior();
			else if (started && StartWhenEnabled)
				EnableBehavior();
		}

		protected void OnDisable()
		{
			if (!enabledBehavior)
				return;
			if (!PauseWhenDisabled)
				DisableBehavior(false);
			else if (!paused)
			{
				DisableBehavior(true);
				pausedByDisable = true;
			}
		}

		protected void OnDestroy()
		{
			DisableBehavior(false);
		}

		internal void Tick()
		{
			if (!enabledBehavior || paused || rootTask == null)
				return;

			int tick = generation;
			TaskStatus status = Run(rootTask, TaskStatus.Inactive, tick);
			if (tick == generation && status != TaskStatus.Running && !RestartWhenComplete)
				DisableBehavior(false);
		}

		TaskStatus Run(Task task, TaskStatus status, int tick)
		{
			if (!task.running)
			{
				task.running = true;
				task.OnStart();
				if (tick != generation)
					return TaskStatus.Running;
			}

			ParentTask parent = task as ParentTask;
			if (parent == null)
				status = task.OnUpdate();
			else
			{
				status = parent.CanRunParallelChildren() ? RunParallel(parent, tick) : RunChildren(parent, status, tick);
				if (tick != generation)
					return TaskStatus.Running;
				status = parent.OverrideStatus(status);
			}
			if (tick != generation)
				return TaskStatus.Running;

			if (status != TaskStatus.Running)
				End(task);
			return status;
		}

		TaskStatus RunChildren(ParentTask parent, TaskStatus status, int tick)
		{
			HashSet<int> ran = new HashSet<int>();
			if (parent.runningChild >= 0)
			{
				int index = parent.runningChild;
				ran.Add(index);
				TaskStatus childStatus = Run(parent.children[index], status, tick);
				if (tick != generation || childStatus == TaskStatus.Running)
					return TaskStatus.Running;
				parent.runningChild = -1;
				parent.OnChildExecuted(childStatus);
				status = childStatus;
			}

			while (tick == generation && parent.CanExecute())
			{
				int index = parent.CurrentChildIndex();
				if (index < 0 || index >= parent.children.Count)
					break;
				// the same child again goes on next tick
				if (!ran.Add(index))
					return TaskStatus.Running;

				parent.OnChildStarted(index);
				TaskStatus childStatus = Run(parent.children[index], status, tick);
				if (tick != generation)
					return TaskStatus.Running;
				if (childStatus == TaskStatus.Running)
				{
					parent.runningChild = index;
					return TaskStatus.Running;
				}
				parent.OnChildExecuted(childStatus);
				status = childStatus;
			}
			return status;
		}

		TaskStatus RunParallel(ParentTask parent, int tick)
		{
			TaskStatus status = TaskStatus.Inactive;
			foreach (int index in parent.runningChildren.ToArray())
			{
				TaskStatus childStatus = Run(parent.children[index], TaskStatus.Inactive, tick);
				if (tick != generation)
					return TaskStatus.Running;
				if (childStatus != TaskStatus.Running)
				{
					parent.runningChildren.Remove(index);
					parent.OnChildExecuted(index, childStatus);
					status = childStatus;
				}
			}

			HashSet<int> begun = new HashSet<int>();
			while (tick == generation && parent.CanExecute())
			{
				int index = parent.CurrentChildIndex();
				if (index < 0 || index >= parent.children.Count || parent.runningChildren.Contains(index) || !begun.Add(index))
					break;

				parent.OnChildStarted(index);
				TaskStatus childStatus = Run(parent.children[index], TaskStatus.Inactive, tick);
				if (tick != generation)
					return TaskStatus.Running;
				if (childStatus == TaskStatus.Running)
					parent.runningChildren.Add(index);
				else
				{
					parent.OnChildExecuted(index, childStatus);
					status = childStatus;
				}
			}
			return parent.runningChildren.Count > 0 ? TaskStatus.Running : status;
		}

		/// <summary>Ends a task that runs, its running children first.</summary>
		void End(Task task)
		{
			ParentTask parent = task as ParentTask;
			if (parent != null)
			{
				if (parent.runningChild >= 0)
					End(parent.children[parent.runningChild]);
				parent.runningChild = -1;
				foreach (int index in parent.runningChildren)
					End(parent.children[index]);
				parent.runningChildren.Clear();
			}
			if (task.running)
			{
				task.running = false;
				task.OnEnd();
			}
		}

		void Pause(Task task, bool value)
		{
			if (!task.running)
				return;
			task.OnPause(value);
			ParentTask parent = task as ParentTask;
			if (parent == null)
				return;
			if (parent.runningChild >= 0)
				Pause(parent.children[parent.runningChild], value);
			foreach (int index in parent.runningChildren)
				Pause(parent.children[index], value);
		}

		static void Collect(Task task, List<Task> tasks)
		{
			tasks.Add(task);
			ParentTask parent = task as ParentTask;
			if (parent != null)
				foreach (Task child in parent.children)
					Collect(child, tasks);
		}
	}
}
