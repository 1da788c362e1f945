/*
 * Base for a widget that shows one timed task. Subclasses load the task, report its times and play
 * its particles. OnRunning hides the condition label, plays the running particle and starts a
 * coroutine that polls RemainSec once per second. When RemainSec reaches zero the coroutine calls
 * EndTask, which clears the particle and calls OnComplete. Clear stops that coroutine and removes
 * the particle.
 */
using UnityEngine;
using System.Collections;
using BMNet;

namespace Ire
{
	public abstract class TaskViewer : MonoBehaviour
	{
		public dfLabel condition;

		protected GameObject particle;
		/// <summary>
		/// Kept so that Clear can stop this particular run.
		/// </summary>
		protected IEnumerator coroutine;
	
		public virtual void Init()
		{
			GetTask();
		}

		public abstract int ShieldSec (); // 현재 시간 구하기
		public abstract int RemainSec (); // 남은 시간 구하기
		public abstract int TotalSec ();	// 수행시간 구하기

		protected abstract void GetTask(); // 해당 task 보여주기
		protected abstract void PlayRunningParticle(); // task 실행 시 파티클 보여주기
		public abstract void ViewSection();	// 클릭 시 task 화면으로 이동
		
		protected virtual void OnRunning()
		{
			if( condition != null )
				condition.IsVisible = false;
			
			coroutine = RunningTask();
			StartCoroutine( coroutine );
		
			PlayRunningParticle(); // 파티클 실행
		}
		
		protected virtual void OnComplete()
		{
			if( condition != null )
				condition.IsVisible = false;
		}
		
		protected virtual void OnClose()
		{
			if( condition != null )
				condition.IsVisible = true;
		}
		
		protected virtual IEnumerator RunningTask()
		{
			// The check runs before the first wait, so a task that has already run out ends on the
			// same frame.
			while( RemainSec() > 0 ) {
				yield return new WaitForSeconds( 1.0f );
			}

			EndTask();
		}
		
		protected virtual void EndTask()
		{
			ClearParticle();
			OnComplete();
		}
		
		private void EndShield()
		{
		}
		
		public virtual void Clear()
		{
			if( coroutine != null )
				StopCoroutine( coroutine );
			
			ClearParticle();
		}
		
		protected virtual void ClearParticle()
		{
			if( particle != null ) {
				GameObject.Destroy( particle );
				// Cleared so that a later particle request can create a new one.
				particle = null;
			}
		}
	}
}
