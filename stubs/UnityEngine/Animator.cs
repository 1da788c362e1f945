// Stand-in for UnityEngine.Animator (Unity engine): keeps the parameters and the state each layer was told to play; draws nothing.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		// Every state plays one second of motion: the stand-in has no clips to measure.
		const float StateLength = 1f;

		static readonly Dictionary<int, string> s_HashNames = new Dictionary<int, string>();
		static uint[] s_CrcTable;

		// What one layer plays: its state, where it started and the time already played at the last speed change.
		class LayerState
		{
			public int fullPathHash;
			public int shortNameHash;
			public float normalizedTime;
			public float markTime;
			public float transitionEnd;
		}

		// What the animator is doing right now: parameters, layers and speed.
		class PlayState
		{
			public readonly Dictionary<int, float> floats = new Dictionary<int, float>();
			public readonly Dictionary<int, int> ints = new Dictionary<int, int>();
			public readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
			public readonly Dictionary<int, LayerState> layers = new Dictionary<int, LayerState>();
			public float speed = 1f;
		}

		// Kept outside the component's fields, so a copy made by Instantiate starts afresh, as in Unity.
		static readonly ConditionalWeakTable<Animator, PlayState> s_PlayStates = new ConditionalWeakTable<Animator, PlayState>();

		PlayState State { get { return s_PlayStates.GetValue(this, a => new PlayState()); } }

		// The controller whose transitions the animator follows (none: it plays only what it is told).
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		public bool applyRootMotion { get; set; }
		public AnimatorCullingMode cullingMode { get; set; }
		public AnimatorUpdateMode updateMode { get; set; }
		public bool isInitialized { get { return true; } }

		public float speed
		{
			get { return State.speed; }
			set
			{
				foreach (LayerState layer in State.layers.Values) Advance(layer);
				State.speed = value;
			}
		}

		// Unity's name hash: the CRC-32 of the name's UTF-8 bytes.
		public static int StringToHash(string name)
		{
			if (name == null) name = "";
			if (s_CrcTable == null)
			{
				s_CrcTable = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					s_CrcTable[n] = c;
				}
			}
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in Encoding.UTF8.GetBytes(name)) crc = s_CrcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
			int hash = (int)(crc ^ 0xFFFFFFFFu);
			lock (s_HashNames) s_HashNames[hash] = name;
			return hash;
		}

		public void SetFloat(string name, float value) { State.floats[StringToHash(name)] = value; }

		public float GetFloat(string name)
		{
			float value;
			return State.floats.TryGetValue(StringToHash(name), out value) ? value : 0f;
		}

		public void SetInteger(string name, int value) { State.ints[StringToHash(name)] = value; }

		public void SetBool(string name, bool value) { State.bools[StringToHash(name)] = value; }

		public void Play(string stateName, int layer) { Play(StringToHash(stateName), layer, float.NegativeInfinity); }
		public void Play(string stateName, int layer, float normalizedTime) { Play(StringToHash(stateName), layer, normalizedTime); }
		public void Play(int stateNameHash, int layer) { Play(stateNameHash, layer, float.NegativeInfinity); }

		// Switches the layer (-1: the first) to the state; normalizedTime -Infinity keeps the time when it is the same state.
		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			LayerState state = GetLayer(layer < 0 ? 0 : layer);
			Advance(state);
			int fullPath, shortName;
			ResolveState(stateNameHash, layer < 0 ? 0 : layer, out fullPath, out shortName);
			bool same = state.fullPathHash == fullPath;
			state.fullPathHash = fullPath;
			state.shortNameHash = shortName;
			if (!float.IsNegativeInfinity(normalizedTime)) state.normalizedTime = normalizedTime;
			else if (!same) state.normalizedTime = 0f;
			state.transitionEnd = 0f;
		}

		// Plays the state, reporting a transition for transitionDuration (a fraction of the state's length).
		public void CrossFade(int stateNameHash, float transitionDuration, int layer = -1)
		{
			if (layer < 0)
				layer = 0;
			Play(stateNameHash, layer, 0f);
			GetLayer(layer).transitionEnd = Time.time + transitionDuration * StateLength;
		}

		public bool IsInTransition(int layerIndex)
		{
			return Time.time < GetLayer(layerIndex).transitionEnd;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			LayerState state = GetLayer(layerIndex);
			Advance(state);
			if (layerIndex == 0)
				FollowController(state);
			AnimatorStateInfo info = new AnimatorStateInfo();
			info.m_FullPath = state.fullPathHash;
			info.m_ShortName = state.shortNameHash;
			info.m_NormalizedTime = state.normalizedTime;
			info.m_Length = StateLength;
			return info;
		}

		// Back to the default state with no parameters set.
		public void Rebind()
		{
			State.floats.Clear();
			State.ints.Clear();
			State.bools.Clear();
			State.layers.Clear();
		}

		// The controller's transition from the state the layer plays, if its parameter has the value; a one-shot
		// state played through goes back to the default state (a layer that played nothing yet is in the default state).
		void FollowController(LayerState state)
		{
			RuntimeAnimatorController controller = runtimeAnimatorController;
			if (controller == null)
				return;
			string current;
			lock (s_HashNames)
			{
				if (!s_HashNames.TryGetValue(state.fullPathHash, out current)) current = null;
			}
			if (state.fullPathHash == 0)
			{
				Play(controller.defaultState, 0, 0f);
				current = controller.defaultState;
			}
			foreach (RuntimeAnimatorController.Transition transition in controller.transitions)
			{
				int value;
				if (System.Array.IndexOf(transition.from, current) < 0 || state.normalizedTime < transition.after || !State.ints.TryGetValue(StringToHash(transition.parameter), out value) || value != transition.value)
					continue;
				Play(transition.to, 0, 0f);
				return;
			}
			if (current != null && state.normalizedTime >= 1f && controller.oneShots.Contains(current))
				Play(controller.defaultState, 0, 0f);
		}

		LayerState GetLayer(int layerIndex)
		{
			LayerState state;
			if (!State.layers.TryGetValue(layerIndex, out state))
			{
				state = new LayerState();
				state.markTime = Time.time;
				State.layers[layerIndex] = state;
			}
			return state;
		}

		// Adds the time played since the last mark at the current speed.
		void Advance(LayerState state)
		{
			float now = Time.time;
			state.normalizedTime += (now - state.markTime) * State.speed / StateLength;
			state.markTime = now;
		}

		// A hash of "Layer.State" or of "State" gives both the full-path and the short-name hash.
		static void ResolveState(int hash, int layer, out int fullPath, out int shortName)
		{
			string name;
			lock (s_HashNames)
			{
				if (!s_HashNames.TryGetValue(hash, out name)) name = null;
			}
			if (name == null)
			{
				fullPath = hash;
				shortName = hash;
				return;
			}
			int dot = name.LastIndexOf('.');
			if (dot >= 0)
			{
				fullPath = hash;
				shortName = StringToHash(name.Substring(dot + 1));
			}
			else
			{
				shortName = hash;
				fullPath = StringToHash(LayerName(layer) + "." + name);
			}
		}

		static string LayerName(int layer) { return layer == 0 ? "Base Layer" : "Layer " + layer; }
	}
}
