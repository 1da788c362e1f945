/*
 * Action that circles the actor around its target through four points set 45, 90, 135 and 200
 * degrees around from the actor's side. Points are dequeued and run to in turn. The task succeeds
 * once the angle between the target's facing and the direction from the current point to the actor
 * reaches minAngleExit, or once the target is gone. It fails if the tree is not neutral or the
 * points run out.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BehaviorDesigner.Runtime.Tasks
{
	[TaskIcon("{SkinColor}TaskGuardIcon.png")]
	[HelpURL("http://www.opsive.com/assets/BehaviorDesigner/documentation.php?id=22")]
	public class BM_TakeBack : BM_ActionBase {
		public float minAngleExit = 180;
		public bool isPlayer;
		Queue<Vector3> naviTable;
		Vector3? movePoint;
		Vector3? startPoint; 
		BehaviorTimer maxTimeTimer;
		bool runFail;

		public override void OnStart(){
			aiController.Stop ();
			SetPatrolTarget ();
			movePoint = null;
			maxTimeTimer = null;
			startPoint = startPoint != null ? startPoint : transform.position;
			base.OnStart ();
		}

		void SetPatrolTarget(){
			Ire.MoveController controller = aiController.TargetController;
			if (controller == null) {
				return;
			}
			Vector3[] naviList = new Vector3[4];
			// The angles rotate the target-to-actor vector, so each point is placed around the
			// target starting from the actor's side.
			Vector3 forward = transform.position - controller.CachedTransform.position;
			// When runFail is set, the rotations are mirrored to the other side.
			int leftright = runFail ? -1 : 1;
			CharacterController cc = controller.GetComponentInChildren<CharacterController> ();
			// The circle radius is three times the target's CharacterController radius, or 5 units
			// without one; a radius of 0.5 gives 1.5.
			float distance = cc != null? (cc.radius * 3) : 5f;
			Vector3 pos1 = controller.CachedTransform.position + ((Quaternion.AngleAxis ( 45 * leftright, Vector3.up ) * forward).normalized) * distance;
			Vector3 pos2 = controller.CachedTransform.position + ((Quaternion.AngleAxis (90*leftright, Vector3.up) * forward).normalized) * distance;
			Vector3 pos3 = controller.CachedTransform.position + ((Quaternion.AngleAxis (135*leftright, Vector3.up) * forward).normalized) * distance;
			Vector3 pos4 = controller.CachedTransform.position + ((Quaternion.AngleAxis (200*leftright, Vector3.up) * forward).normalized) * distance;
			naviList [0] = pos1;
			naviList [1] = pos2;
			naviList [2] = pos3;
			naviList [3] = pos4;
			naviTable = new Queue<Vector3> (naviList);
		}

		bool Continue(){
			return !IsExitAngle ();
		}

		protected override TaskStatus ReturnSuccess ()
		{
			return base.ReturnSuccess ();
		}

		protected override bool ReturnRunning ()
		{
			return base.ReturnRunning ();
		}

		protected override TaskStatus Update ()
		{
            if (maxTimeTimer != null && maxTimeTimer.Update(deltaTime)) {
				runFail = !runFail;
				return TaskStatus.Success;
			}

            return TaskStatus.Success;
        }

        protected override TaskStatus FixedUpdate(float deltaTime){
			if (!behaviorTree.IsNeutral ()) {
				return TaskStatus.Failure;
			}
			if (Continue ()) {
				// A new point is taken at the start or on arrival, together with a fresh 1000 ms
				// timer. Between points, the same move is reissued every tick.
				if (movePoint == null || isArrive ()) {
					// Running out of points means the exit angle was never reached, so the task
					// fails.
					if( naviTable.Count == 0){
						return TaskStatus.Failure;
					}
					movePoint = naviTable.Dequeue ();
					aiController.MoveTo (movePoint.Value, new Vector2(0,1), aiController.speedRun, 2f, true, Command.Run);
					maxTimeTimer = new BehaviorTimer (1000);
				} else {
					aiController.MoveTo (movePoint.Value, new Vector2(0,1), aiController.speedRun, 2f, true, Command.Run);
				}
				return TaskStatus.Running;
			}
			return TaskStatus.Success;
		}

		bool IsExitAngle(){
			if (aiController.TargetController == null) {
				return true;
			}

			// With no point chosen yet the exit check is false, so the first tick with a target
			// always starts moving.
			if (movePoint == null) {
				return false;
			}

			Vector3 pos = (aiController.CachedTransform.position - movePoint.Value).normalized;
			float anglenow = Vector3.Angle (aiController.TargetController.CachedTransform.forward , pos);
			return anglenow >= minAngleExit;
		}

		bool isArrive(){
			// Arrival is measured on the XZ plane, within 0.5 units.
			Vector3 pos = new Vector3 (transform.position.x, 0, transform.position.z);
			Vector3 targetPos = new Vector3 (movePoint.Value.x, 0, movePoint.Value.z);
			float distance = Vector3.Distance (pos, targetPos);
			return (movePoint != null && distance <= 0.5f) ? true : false ;
		}

		public override void OnEnd(){
			aiController.LookTarget ();
			base.OnEnd ();
		}
	}
}
