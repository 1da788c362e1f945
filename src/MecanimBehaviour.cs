using UnityEngine;
using Ire.StateMachine;

namespace Ire
{
	/// <summary>
	/// 애니메이터를 쓰는 컴포넌트의 기본 클래스.
	/// states 로 애니메이터 파라미터와 상태 이벤트를 묶어 두면, 매 프레임 machine 이 실행한다.
	/// </summary>
	public abstract class MecanimBehaviour : MonoBehaviour
	{
		Animator cachedAnimator;
		public Animator animator
		{
			get { return cachedAnimator; }
		}

		protected MecanimStates states;
		protected MecanimMachine machine;

		protected virtual void Awake()
		{
			cachedAnimator = GetComponent<Animator>();
			if (cachedAnimator == null)
			{
				cachedAnimator = GetComponentInChildren<Animator>();
			}

			if (cachedAnimator != null)
			{
				states = new MecanimStates();
				machine = new MecanimMachine(cachedAnimator, states);
			}
		}

		void LateUpdate()
		{
			if (machine != null)
			{
				machine.Update();
			}
		}
	}
}
