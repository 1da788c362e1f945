/*
 * Follows the animator's base layer each frame and switches MecanimState when the playing hash
 * changes or the same state restarts. It then runs that state's events and writes the bound
 * parameters. ChangeState fires the old state's out and finally events, re-arms one-shot timed
 * events, and fires the new state's in events.
 */
using UnityEngine;

namespace Ire.StateMachine
{
	/// <summary>
	/// 애니메이터의 현재 상태를 매 프레임 살펴서, 상태가 바뀌면 전환 이벤트를,
	/// 상태 안에서는 Update/At/After 이벤트를 실행하고 파라미터를 넣는다.
	/// </summary>
	public class MecanimMachine
	{
		Animator animator;
		MecanimStates states;

		// 지금 재생 중인 상태
		public MecanimState state;

		float prevTime = -1f;
		bool started;

		public MecanimMachine(Animator animator, MecanimStates states)
		{
			this.animator = animator;
			this.states = states;
		}

		public void Update()
		{
			if (animator == null)
				return;

			AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
			float time = info.normalizedTime;

			// Within the same state, a drop in normalized time (for example 0.95 to 0.02 on a
			// loop) counts as a restart, so At events fire again.
			if (state == null || state.hash != info.fullPathHash)
			{
				ChangeState(states.GetState(info.fullPathHash), time);
			}
			else if (time < prevTime)
			{
				// 같은 상태를 처음부터 다시 재생
				ChangeState(state, time);
			}

			state.normalizedTime = time;

			// 전환이 끝나고 처음 재생되는 프레임
			if (started == false && animator.IsInTransition(0) == false)
			{
				started = true;
				MecanimState.Invoke(state.onStart);
			}

			MecanimState.Invoke(state.onUpdate);

			// Iterates over a copy, so an event that registers more timed events does not disturb
			// this loop.
			MecanimState.TimedEvent[] timed = state.timedEvents.ToArray();
			for (int i = 0; i < timed.Length; ++i)
			{
				MecanimState.TimedEvent e = timed[i];
				if (time < e.time)
					continue;

				if (e.repeat)
				{
					e.action();
				}
				else if (e.fired == false)
				{
					e.fired = true;
					e.action();
				}
			}

			prevTime = time;

			states.ApplyParameters(animator);
		}

		void ChangeState(MecanimState next, float time)
		{
			MecanimState prev = state;
			if (prev != null)
			{
				MecanimState.Invoke(prev.onTransitionOut);
				MecanimState.Invoke(prev.onFinally);
				prev.normalizedTime = -1f;
			}

			state = next;
			state.normalizedTime = time;
			prevTime = time;
			started = false;

			for (int i = 0; i < state.timedEvents.Count; ++i)
			{
				state.timedEvents[i].fired = false;
			}

			MecanimState.Invoke(state.onTransitionIn);
		}
	}
}
