// Stand-in for BehaviorDesigner.Runtime.Tasks.Task (Behavior Designer): a node of a behaviour tree, with the calls its behaviour makes on it.
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
	public abstract class Task
	{
		protected GameObject gameObject;
		protected Transform transform;

		/// <summary>Between OnStart and OnEnd.</summary>
		internal bool running;

		/// <summary>A fresh copy of the task for another behaviour (a copied character loads its own tree).</summary>
		internal virtual Task Copy()
		{
			Task copy = (Task)MemberwiseClone();
			copy.running = false;
			return copy;
		}

		internal void Bind(Behavior owner)
		{
			gameObject = owner.gameObject;
			transform = owner.transform;
		}

		/// <summary>Once, when the behaviour is first enabled.</summary>
		public virtual void OnAwake()
		{
		}

		/// <summary>When the task begins to run.</summary>
		public virtual void OnStart()
		{
		}

		/// <summary>Each tick while the task runs (not called on parent tasks, whose children run instead).</summary>
		public virtual TaskStatus OnUpdate()
		{
			return TaskStatus.Success;
		}

		/// <summary>When the task has finished (or its behaviour stopped while it ran).</summary>
		public virtual void OnEnd()
		{
		}

		/// <summary>When its behaviour is paused (true) or resumed (false) while the task runs.</summary>
		public virtual void OnPause(bool paused)
		{
		}

		/// <summary>When the task's values are reset in the editor.</summary>
		public virtual void OnReset()
		{
		}

		protected T GetComponent<T>() where T : Component
		{
			return gameObject.GetComponent<T>();
		}

		protected T[] FindObjectsOfType<T>() where T : Object
		{
			return Object.FindObjectsOfType<T>();
		}
	}
}
