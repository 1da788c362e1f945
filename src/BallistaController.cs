/*
 * Sets up the shootable siege weapon. Init sets the fire and reload delays. Reload and Fire each
 * schedule a follow-up method by name through Invoke, after 1 and 2 seconds. SetState plays the
 * animation clip that matches each state.
 */
using UnityEngine;

namespace Ire
{
	/// <summary>
	/// 발리스타(오벨리스크) - 뼈를 소모해서 쏘는 공성 무기. 쏜 뒤 재장전 시간이 지나면 다시 쓸 수 있다.
	/// </summary>
	public class BallistaController : ShootableController
	{
		protected override void Init()
		{
			base.Init();

			fireDelay = 1.0f;
			reloadDelay = 60f;
		}

		protected override void Reload()
		{
			base.Reload();

			// Invoke looks the method up by its name string, so "Ready" and "ResetFire" must keep
			// matching method names on this component.
			Invoke("Ready", 1.0f);
		}

		protected override void Fire()
		{
			base.Fire();

			if (ani != null)
				ani.Play("Ballista_shot");

			Invoke("ResetFire", 2f);
		}

		protected override void SetState(State state)
		{
			base.SetState(state);

			// The animator is optional: the base state change still happens when ani is null.
			if (ani == null)
				return;

			switch (curState)
			{
				case State.Ready:
					ani.Play("Ballista_loaded");
					break;
				case State.Aim:
				case State.ResetFire:
					ani.Play("Ballista_move");
					break;
				case State.Fire:
				case State.Idle:
					ani.Play("Ballista_idle");
					break;
				case State.Reload:
					ani.Play("Ballista_loading");
					break;
			}
		}
	}
}
