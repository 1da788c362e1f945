/*
 * Action whose start stops the controller, resets its wait timer and marks itself as not
 * cancelable by pausing. OnPause and OnEnd are empty overrides, so pausing and ending do nothing
 * here.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks {
	[HelpURL("http://www.opsive.com/assets/BehaviorDesigner/documentation.php?id=22")]
	[TaskIcon("{SkinColor}WaitIcon.png")]
	public class BM_Wait : BM_ActionBase
	{
		public float waitTimeMS = 500f;

        private BehaviorTimer tm;

		public override void OnAwake(){
			base.OnAwake ();
			// The timer is built once at wake from waitTimeMS; OnStart and OnReset only reset it.
			tm = new BehaviorTimer (waitTimeMS);
		}

		public override void OnStart()
        {
			isCancelableByPauseBehavior = false;
			aiController.Stop ();
			tm.Reset ();
			base.OnStart ();
        }

		public override void OnPause (bool paused)
		{
		}

		protected override TaskStatus Update()
        {
            return TaskStatus.Failure;
        }

        /// <summary>
        /// Called when the task is restarted.
        /// </summary>
		public override void OnReset() {
			tm.Reset ();
		}

		public override void OnEnd() {
		}
	}
}
