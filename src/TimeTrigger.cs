/*
 * Delays a player-entry trigger by a whole-number random number of seconds, drawn from min to max
 * inclusive. Entering schedules StartInTrigger by name. Once it fires, it sets is_in and sends the
 * start events. Stay and exit events pass through only after that, and exit clears is_in again. If
 * reset is set, leaving early or calling End cancels the pending start.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Ire
{
    /// <summary>
    /// 범위형 트리거 클래스
    /// </summary>
    [RequireComponent(typeof(Collider))]
    public class TimeTrigger : Trigger
    {
        /// <summary>
        /// "이상" 으로 일정 경과 시간(초) 이후
        /// </summary>
        [SerializeField]
        public int min;
        /// <summary>
        /// "이하" 로 일정 경과 시간(초) 이후 발생 
        /// </summary>
        [SerializeField]
        public int max;
        /// <summary>
        /// 시간 누산을 초기화 할 지
        /// </summary>
        [SerializeField]
        public bool reset;
        /// <summary>
        /// 트리거 시작이벤트가 실행되었는지
        /// </summary>
        private bool is_in = false;

        /// <summary>
        /// Invoked by its name string, so renaming it silently stops the delayed start.
        /// </summary>
        private void StartInTrigger()
        {
            this.is_in = true;
            base.BroadCastEvent(base.InTrigger);
        }

        protected override bool OnTriggerEnter(Collider collider)
        {
            if (collider.CompareTag("Player"))
            {
                // The int overload of Random.Range excludes its upper bound, hence max + 1. For
                // example, min 2 and max 5 give a delay of 2, 3, 4 or 5 seconds.
                base.Invoke("StartInTrigger", (float)UnityEngine.Random.Range(this.min, this.max + 1));
                return true;
            }
            return false;
        }
        protected override bool OnTriggerExit(Collider collider)
        {
            if (collider.CompareTag("Player"))
            {
                if (this.is_in)
                {
                    // The base sends OutTrigger and reports true only for the player, so is_in is
                    // cleared only when the exit events actually went out.
                    if (base.OnTriggerExit(collider))
                    {
                        this.is_in = false;
                        return true;
                    }
                    return false;
                }
                // Without reset, a start still pending keeps running and fires after the player
                // has already left.
                if (this.reset)
                {
                    base.CancelInvoke("StartInTrigger");
                    return false;
                }
                return false;
            }
            return false;
        }
        protected override void OnTriggerStay(Collider collider)
        {
            if (collider.CompareTag("Player"))
            {
                if (this.is_in)
                {
                    base.OnTriggerStay(collider);
                }
            }
        }
        public override void End()
        {
            if (this.reset)
            {
                base.CancelInvoke("StartInTrigger");
            }
            base.End();
        }
    }
}
