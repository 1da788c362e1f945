using System;
using System.Collections.Generic;

namespace Ire.StateMachine
{
	/// <summary>
	/// states["경로", ...] 로 고른 상태들에 이벤트를 등록하는 핸들. 모든 메서드는 자신을 돌려주어 이어 쓸 수 있다.
	/// </summary>
	public class MecanimStateEvents
	{
		readonly List<MecanimState> states = new List<MecanimState>();

		public MecanimStateEvents(IEnumerable<MecanimState> targets)
		{
			states.AddRange(targets);
		}

		// 상태 하나의 진행 시간 (MecanimStateLink 로 쓰임)
		public float GetNormalizedTime()
		{
			return (states.Count > 0) ? states[0].normalizedTime : -1f;
		}

		// 상태로 넘어간 뒤 처음 재생되는 프레임
		public MecanimStateEvents Start(Action action)
		{
			for (int i = 0; i < states.Count; ++i) states[i].onStart.Add(action);
			return this;
		}

		// 상태로 넘어오기 시작할 때
		public MecanimStateEvents TransitionIn(Action action)
		{
			for (int i = 0; i < states.Count; ++i) states[i].onTransitionIn.Add(action);
			return this;
		}

		// 다른 상태로 넘어가기 시작할 때
		public MecanimStateEvents TransitionOut(Action action)
		{
			for (int i = 0; i < states.Count; ++i) states[i].onTransitionOut.Add(action);
			return this;
		}

		// 상태에 있는 동안 매 프레임
		public MecanimStateEvents Update(Action action)
		{
			for (int i = 0; i < states.Count; ++i) states[i].onUpdate.Add(action);
			return this;
		}

		// 진행 시간이 time 을 지날 때 한 번
		public MecanimStateEvents At(float time, Action action)
		{
			for (int i = 0; i < states.Count; ++i)
				states[i].timedEvents.Add(new MecanimState.TimedEvent() { time = time, action = action, repeat = false });
			return this;
		}

		// 진행 시간이 time 을 지난 뒤 매 프레임
		public MecanimStateEvents After(float time, Action action)
		{
			for (int i = 0; i < states.Count; ++i)
				states[i].timedEvents.Add(new MecanimState.TimedEvent() { time = time, action = action, repeat = true });
			return this;
		}

		// 상태를 완전히 벗어났을 때
		public MecanimStateEvents Finally(Action action)
		{
			for (int i = 0; i < states.Count; ++i) states[i].onFinally.Add(action);
			return this;
		}
	}
}
