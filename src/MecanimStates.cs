/*
 * Collects one component's animator bindings: getters keyed by parameter name, which
 * ApplyParameters writes each frame, and MecanimState objects keyed by the hash of their state
 * path. The multi-name indexer groups states for event registration, and MecanimMachine looks
 * states up by the hash the animator reports.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Ire.StateMachine;

namespace Ire
{
	/// <summary>
	/// 애니메이터 바인딩.
	///  - states[() => 값] = "파라미터"  : 매 프레임 함수의 값을 애니메이터 파라미터로 넣는다. (int, float, bool)
	///  - states["파라미터"] = () => 값  : float 파라미터를 위와 같이 묶는다.
	///  - states["상태 경로", ...]        : 그 상태들의 전환/시간 이벤트를 등록한다.
	/// </summary>
	public class MecanimStates
	{
		// 등록된 상태 경로 이름 (해시 -> 경로)
		static Dictionary<int, string> stateNames = new Dictionary<int, string>();

		public static string GetStateName(int hash)
		{
			string name = null;
			if (stateNames.TryGetValue(hash, out name))
				return name;

			return string.Empty;
		}

		Dictionary<int, MecanimState> states = new Dictionary<int, MecanimState>();

		Dictionary<string, Func<int>> intParameters = new Dictionary<string, Func<int>>();
		Dictionary<string, Func<float>> floatParameters = new Dictionary<string, Func<float>>();
		Dictionary<string, Func<bool>> boolParameters = new Dictionary<string, Func<bool>>();

		/// <summary>
		/// The assigned string is the parameter name, and assigning the same name again replaces
		/// the earlier getter.
		/// </summary>
		public string this[Func<int> getter]
		{
			set { intParameters[value] = getter; }
		}

		public string this[Func<float> getter]
		{
			set { floatParameters[value] = getter; }
		}

		public string this[Func<bool> getter]
		{
			set { boolParameters[value] = getter; }
		}

		public MecanimStateLink this[string name]
		{
			get
			{
				MecanimStateEvents events = new MecanimStateEvents(new MecanimState[] { GetState(name) });
				return new MecanimStateLink(events.GetNormalizedTime);
			}
			set
			{
				MecanimStateLink getter = value;
				// The link is stored as a float getter, so states["a"] = states["b"] feeds state
				// b's normalized time (-1 when it is not playing) into float parameter a.
				floatParameters[name] = () => { return getter(); };
			}
		}

		public MecanimStateEvents this[string name1, string name2, params string[] names]
		{
			get
			{
				List<MecanimState> list = new List<MecanimState>();
				list.Add(GetState(name1));
				list.Add(GetState(name2));
				for (int i = 0; i < names.Length; ++i)
				{
					list.Add(GetState(names[i]));
				}

				return new MecanimStateEvents(list);
			}
		}

		MecanimState GetState(string path)
		{
			int hash = Animator.StringToHash(path);

			MecanimState state = null;
			if (states.TryGetValue(hash, out state) == false)
			{
				state = new MecanimState(path, hash);
				states.Add(hash, state);
				// The name table is static and shared by every instance, so a hash registered by
				// any binding can later be named.
				stateNames[hash] = path;
			}

			return state;
		}

		// 등록되지 않은 상태는 이벤트 없는 빈 상태로 만듭니다.
		public MecanimState GetState(int hash)
		{
			MecanimState state = null;
			if (states.TryGetValue(hash, out state) == false)
			{
				// An unregistered hash gets an event-free state, named only if some earlier path
				// produced that hash, and empty otherwise.
				state = new MecanimState(GetStateName(hash), hash);
				states.Add(hash, state);
			}

			return state;
		}

		// 묶인 함수들의 현재 값을 애니메이터 파라미터에 넣습니다.
		public void ApplyParameters(Animator animator)
		{
			foreach (KeyValuePair<string, Func<int>> pair in intParameters)
			{
				animator.SetInteger(pair.Key, pair.Value());
			}

			foreach (KeyValuePair<string, Func<float>> pair in floatParameters)
			{
				animator.SetFloat(pair.Key, pair.Value());
			}

			foreach (KeyValuePair<string, Func<bool>> pair in boolParameters)
			{
				animator.SetBool(pair.Key, pair.Value());
			}
		}
	}
}
