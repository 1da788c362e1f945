// Stand-in for BehaviorDesigner.Runtime.BehaviorManager (Behavior Designer): the hidden component that ticks every enabled behaviour once a frame.
using System.Collections.Generic;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
	public class BehaviorManager : MonoBehaviour
	{
		static BehaviorManager instance;

		readonly List<Behavior> behaviors = new List<Behavior>();

		internal static void Add(Behavior behavior)
		{
			if (instance == null)
			{
				GameObject go = new GameObject("Behavior Manager");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<BehaviorManager>();
			}
			if (!instance.behaviors.Contains(behavior))
				instance.behaviors.Add(behavior);
		}

		internal static void Remove(Behavior behavior)
		{
			if (instance != null)
				instance.behaviors.Remove(behavior);
		}

		void Update()
		{
			foreach (Behavior behavior in behaviors.ToArray())
			{
				if (behavior != null)
					behavior.Tick();
			}
		}
	}
}
