/*
 * Behavior-tree action that sidesteps beside a live target. It fails if weaving is disabled and
 * succeeds once there is no living target. Otherwise it keeps the controller facing the target and
 * moves to a point chosen once per run by WhereToGo. The task stays Running until the actor is
 * within 0.1 units of that point on the ground plane, or overTimer expires; it then clears the
 * point and succeeds.
 */
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
	[HelpURL("http://www.opsive.com/assets/BehaviorDesigner/documentation.php?id=22")]
	public class BM_MoveTo : BM_ActionBase {
		public int maxTimeMS = 3000;
		public float weavingWidth = 1f;
		/// <summary>
		/// Null means no point has been issued yet, so the next tick picks one and sends the move.
		/// </summary>
		Vector3? movePoint;
		BehaviorTimer overTimer;
		public bool isGuarding;

		public override void OnAwake(){
			base.OnAwake ();
			overTimer = new BehaviorTimer (maxTimeMS);
		}
		public override void OnStart(){
			overTimer.Reset ();
			movePoint = null;
			base.OnStart ();
		}

		protected override TaskStatus FixedUpdate(float deltaTime){
			overTimer.Update (deltaTime);

			if( !aiController.enableWeaving){
				return TaskStatus.Failure;
			}

			if( aiController.TargetController != null && aiController.TargetController.HP.IsAlive ){
				aiController.LookTarget ();
				MoveInfo mi;
				if (movePoint != null && (Distance2D (movePoint.Value, transform.position) <= 0.1f || overTimer.IsOver() ) ) {
					movePoint = null;
					return TaskStatus.Success;
				}
				if (movePoint == null) {
					mi = WhereToGo ();
					movePoint = mi.pos;
					// Guarding halves the chosen speed and replaces the command with Guard.
					aiController.MoveTo (movePoint.Value, mi.runAni, isGuarding ? mi.speed * 0.5f : mi.speed, 1f, false,isGuarding ? Command.Guard : mi.cmd );
				}
				return TaskStatus.Running;
			}else{
				return TaskStatus.Success;
			}
		}

		bool IsThereAnyone( Vector3 pos ){
			return false;
		}

		MoveInfo WhereToGo(){
			Vector3 dir;
			dir = aiController.CachedTransform.forward.normalized;
			Vector3 pos = aiController.CachedTransform.position;
			MoveInfo mi = new MoveInfo ();
			mi.cmd = Command.Run;
			mi.speed = aiController.speedWalk;
			mi.runAni = new Vector2 (-1, -1);
			// Rotating forward by -90 degrees about the up axis gives the actor's left. For
			// example, facing +Z with weavingWidth 1 puts the point 1 unit toward -X.
			mi.pos = pos + ((Quaternion.AngleAxis (-90, Vector3.up) * dir).normalized) * weavingWidth;
			return mi;
		}

		float Distance2D( Vector3 pos1, Vector3 pos2 ){
			// Dropping y compares horizontal positions only, so a height difference cannot prevent
			// arrival.
			pos1.y = 0;
			pos2.y = 0;
			return Vector3.Distance( pos1, pos2 );
		}

		public override void OnEnd(){
			movePoint = null;
		}
	}
}
