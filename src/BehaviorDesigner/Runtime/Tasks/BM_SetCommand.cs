/*
 * Action that issues one command to the controller and waits for it to play out. At the first
 * expiry of idleTimer it sends the command and starts a 500 ms motion timer. On later expiries it
 * succeeds once maxTimeMS has run out, or once the motion timer is over and the animator is back
 * in the idle state.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks {
	[HelpURL("http://www.opsive.com/assets/BehaviorDesigner/documentation.php?id=22")]
	[TaskIcon("{SkinColor}InverterIcon.png")]
	[System.Serializable]
	public class BM_SetCommand : BM_ActionBase
	{
		BehaviorTimer motionTimer;
		BehaviorTimer maxTimeTimer;
		BehaviorTimer idleTimer;
		public int maxTimeMS = 3000;
		public Command command = Command.None;
		public float CommandValue;

		public override void OnAwake(){
			base.OnAwake ();
			maxTimeTimer = new BehaviorTimer (maxTimeMS);
			// Its expiry gates both sending the command and checking for completion.
			idleTimer = new BehaviorTimer (1);
		}

		public override void OnStart(){
			motionTimer = null;
			maxTimeTimer.Reset ();
			idleTimer.Reset ();
			base.OnStart ();
		}

		protected override TaskStatus FixedUpdate(float deltaTime) {

			if (motionTimer != null) {
				motionTimer.Update (deltaTime);
			}
			maxTimeTimer.Update (deltaTime);

			if (idleTimer.Update (deltaTime)) {
				if (motionTimer == null) {
					motionTimer = new BehaviorTimer (500);
					aiController.SetCommand (Vector3.zero, command, false);
				} else if (maxTimeTimer.IsOver ()
					|| (motionTimer.IsOver ()
						&& animator != null
						&& animator.GetCurrentAnimatorStateInfo (0).fullPathHash == BM_BehaviorTree.idle_State)) {
					return TaskStatus.Success;
				}
			}
			return TaskStatus.Running;
		}

		public override void OnEnd(){
			motionTimer = null;
			base.OnEnd ();
		}
	}
}
