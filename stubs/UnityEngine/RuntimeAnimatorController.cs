// Stand-in for UnityEngine.RuntimeAnimatorController (Unity engine): an animator controller's default state and its transitions on an int parameter; one-shot states go back to the default state when played through.
using System.Collections.Generic;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
		// A transition: from one of the states (full paths) to a state, while the int parameter has the value, once the
		// state played that far (its exit time, a normalized time).
		public class Transition
		{
			public string[] from;
			public float after;
			public string parameter;
			public int value;
			public string to;
		}

		public string defaultState = "Base Layer.Idle";
		public readonly List<Transition> transitions = new List<Transition>();
		// The states that play once and then go back to the default state.
		public readonly List<string> oneShots = new List<string>();
	}
}
