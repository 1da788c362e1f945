using System;
using System.Collections.Generic;

namespace Ire.StateMachine
{
	/// <summary>
	/// 애니메이터 상태 하나(전체 경로)에 등록된 이벤트들.
	/// </summary>
	public class MecanimState
	{
		// 진행 시간에 한 번(At) 또는 그 뒤로 매 프레임(After) 실행되는 이벤트
		public class TimedEvent
		{
			public float time;
			public Action action;
			public bool repeat;
			public bool fired;
		}

		public readonly string stateName;
		public readonly int hash;

		public readonly List<Action> onStart = new List<Action>();
		public readonly List<Action> onTransitionIn = new List<Action>();
		public readonly List<Action> onTransitionOut = new List<Action>();
		public readonly List<Action> onUpdate = new List<Action>();
		public readonly List<Action> onFinally = new List<Action>();
		public readonly List<TimedEvent> timedEvents = new List<TimedEvent>();

		// 지금 재생 중이면 진행 시간, 아니면 -1
		public float normalizedTime = -1f;

		public MecanimState(string state_name, int hash)
		{
			stateName = state_name;
			this.hash = hash;
		}

		public static void Invoke(List<Action> actions)
		{
			// 이벤트 안에서 다른 이벤트가 등록될 수 있으므로 복사해서 실행
			if (actions.Count == 0)
				return;

			Action[] copy = actions.ToArray();
			for (int i = 0; i < copy.Length; ++i)
			{
				copy[i]();
			}
		}
	}
}
