/*
 * Behavior-tree action that walks the actor through a queue of waypoint objects, running to each
 * in turn and taking the next on arrival. Waypoints come from the controller's patrolPoints. A
 * player without them uses every enabled Ire.Mother that has a valid path and no Ire.NPCSpawner
 * child, ordered by navigation distance. Non-player actors refill the queue when it empties, so
 * they loop. Players use it once, skip Mothers outside Idle, Detect and Attack, wait at Mothers in
 * Detect or Attack, and end the task when ChangeClosesTarget yields a controller. OnStart may set
 * isReturn, which makes ReturnSuccess end the task at once.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

namespace BehaviorDesigner.Runtime.Tasks
{
	[TaskIcon("{SkinColor}TaskGuardIcon.png")]
	[HelpURL("http://www.opsive.com/assets/BehaviorDesigner/documentation.php?id=22")]
	public class BM_Patrol : BM_ActionBase {
		public bool IsPatrolMode = false;
		public bool isFollowEnd;
		public bool isPlayer;
		public GameObject[] PatrolTargetObjects;
		public float BreakTargetDistance = 1f;
		/// <summary>
		/// Remaining waypoints; NextTarget dequeues from it and skips null entries.
		/// </summary>
		Queue<GameObject> naviTable;
		Vector3? movePoint;
		GameObject targetObject;
		Ire.Mother targetMother;
		/// <summary>
		/// Players get a 1000 ms period and others 2000 ms. NextTarget resets it, and in
		/// FixedUpdate its expiry clears a player's wait.
		/// </summary>
		BehaviorTimer moveTimer;
		/// <summary>
		/// Set while a player stands at a Mother in Detect or Attack. While it is set, arrival no
		/// longer advances to the next waypoint.
		/// </summary>
		bool isPlayerWait = false;
		/// <summary>
		/// Set in OnStart when the run should end immediately; OnEnd clears it for the next run.
		/// </summary>
		bool isReturn = false;


		public override void OnAwake(){
			base.OnAwake ();
			if (isPlayer) {
				moveTimer = new BehaviorTimer (1000);
			} else {
				moveTimer = new BehaviorTimer (2000);
			}
			SetPatrolTarget ();
		}

		public override void OnStart(){
			if (isPlayer) {
				// For a player, any controller found here becomes the target, and the run ends
				// right away.
				Ire.MoveController enemmyController = behaviorTree.ChangeClosesTarget (10f);
				if (enemmyController != null) {
					aiController.SetTargetController (enemmyController);
					isReturn = true;
				}
			} else {
				if (aiController.SearchTargetController ()) {
					targetObject = aiController.TargetController.gameObject;
				}
			}
			moveTimer.Reset ();

			// A tree that is not neutral or not movable ends the run. Otherwise a player checks
			// the current Mother again: if it is missing or no longer Idle or Detect, another
			// waypoint is picked, and the run ends if none remains and no target is found.
			if (!behaviorTree.IsNeutral () || !behaviorTree.IsMovable ()) {
				isReturn = true;
			} else if (isPlayer) {
				if (targetObject == null || targetMother == null ||
				           (targetMother.CurState != Ire.Mother.State.Idle && targetMother.CurState != Ire.Mother.State.Detect)) {
					if (!NextTarget () && !aiController.SearchTargetController ()) {
						behaviorTree.aiController.Stop ();
						isReturn = true;
					}
				} else if (aiController.SearchTargetController ()) {
					isReturn = true;
				} else {
					moveContinue ();
				}
			} else {
				// A non-player with no current waypoint and an empty queue clears its command and
				// ends.
				if (targetObject == null && !NextTarget ()) {
					aiController.SetCommand (Vector3.zero, Command.None, false);
					isReturn = true;
				}
			}

			base.OnStart ();
		}

		void SetPatrolTarget(){
			if (aiController.patrolPoints != null && aiController.patrolPoints.Length > 0) {
				PatrolTargetObjects = aiController.patrolPoints;
			}else if( isPlayer ){
				// Ordering by navigation distance makes the nearest reachable Mother the first
				// waypoint.
				List<GameObject> naviList = FindObjectsOfType<Ire.Mother> ().ToList ().FindAll ( x => x.enabled && x.IsValidPath() && x.GetComponentInChildren<Ire.NPCSpawner>() == null ).Select ( x => x.gameObject ).ToList();
				PatrolTargetObjects = naviList.OrderBy (
					x => {
						float distance = Ire.Util.GetNavigationDistance (aiController.CachedTransform.position, x.transform.position);
						return distance;
					} ).ToArray ();
			}
			// Patrol mode is turned on even when no objects were found. naviTable then stays null,
			// NextTarget returns false, and FixedUpdate stops and succeeds.
			IsPatrolMode = true;
			if (PatrolTargetObjects != null && PatrolTargetObjects.Length > 0) {
				naviTable = new Queue<GameObject> (PatrolTargetObjects);
			}
		}

		/// <summary>
		/// These checks run in order: a pending isReturn, a dead actor, a tree that is not neutral
		/// or not movable, and a disabled naviAgent. Each one ends the task with Success, and every
		/// case except the dead actor also stops the controller.
		/// </summary>
		protected override TaskStatus ReturnSuccess ()
		{
			if (isReturn) {
				aiController.Stop ();
				return TaskStatus.Success;
			}
			if( !aiController.HP.IsAlive ){
				return TaskStatus.Success;
			}
			if( !behaviorTree.IsNeutral() ){
				aiController.Stop ();
				return TaskStatus.Success;
			}
			if( !behaviorTree.IsMovable() ){
				aiController.Stop ();
				return TaskStatus.Success;
			}

			if( !aiController.naviAgent.enabled ){
				aiController.Stop ();
				return TaskStatus.Success;
			}
			return base.ReturnSuccess ();
		}

		bool Continue(){
			if ( behaviorTree.IsBeEnemiesInDistance (7f) ) {
				return false;
			}

			if (isPlayer && targetObject != null) {
				Ire.Mother targetMother = targetObject.GetComponent<Ire.Mother> ();
				if (targetMother.InDetectedDistance != null &&
					targetMother.InDetectedDistance.Length > 0 &&
					targetMother.InDetectedDistance [0].method.Equals ("OnWait")) {
					return true;
				}
			}
			return true;
		}

		protected override TaskStatus FixedUpdate(float deltaTime){
			if (!behaviorTree.IsMovable ()) {
				aiController.Stop ();
				return TaskStatus.Success;
			}

			if (moveTimer.Update (deltaTime)) {
				moveTimer.Reset ();
				if (isPlayer) {
					if (isPlayerWait) {
						isPlayerWait = false;
					}
				}
			}
			if (IsPatrolMode) {
				// An exhausted non-player queue is rebuilt from PatrolTargetObjects, and that tick
				// is spent doing it. With no objects the task fails.
				if ( !isPlayer && naviTable != null && naviTable.Count == 0) {
					if (PatrolTargetObjects != null && PatrolTargetObjects.Length > 0) {
						naviTable = new Queue<GameObject> (PatrolTargetObjects);
						return TaskStatus.Running;
					} else {
						return TaskStatus.Failure;
					}
				}

				if (movePoint == null && !NextTarget ()) {
					aiController.Stop ();
					return TaskStatus.Success;
				}

				if ( isPlayer ) {
					if (isArrive ()) {
						// On arrival at a Mother in Detect or Attack, the player stops and waits,
						// succeeding if a target is found. Any other arrival moves on to the next
						// waypoint.
						if ( !isPlayerWait ) {
							if( targetMother != null ){
								if(targetMother.CurState == Ire.Mother.State.Detect ||
									targetMother.CurState == Ire.Mother.State.Attack ) {
									isPlayerWait = true;
									aiController.Stop ();
									aiController.CharacterAnimation.SetCommand( Vector3.zero, Command.None );
									if( behaviorTree.SearchTargetController() ){
										return TaskStatus.Success;
									} else{
										return TaskStatus.Running;
									}
								}					
							}
						
							if (!NextTarget ()) {
								aiController.Stop ();
								return TaskStatus.Success;
							}
						}else{
							// While waiting, each tick looks for a controller and, if one is
							// found, makes it the target and ends the task.
							Ire.MoveController enemmyController = behaviorTree.ChangeClosesTarget(10f);
							if (enemmyController != null) {
								aiController.SetTargetController (enemmyController);
								return TaskStatus.Success;
							}else{
								return TaskStatus.Running;
							}
						}
					}else{
						// On the way to a waypoint, a Mother that has left Idle, Detect and Attack
						// is abandoned for the next one. If none remain, the task succeeds.
						if( (targetMother != null) && 
							(targetMother.CurState != Ire.Mother.State.Idle && targetMother.CurState != Ire.Mother.State.Detect && targetMother.CurState != Ire.Mother.State.Attack ) &&
							!NextTarget ()) {
							aiController.Stop ();
							return TaskStatus.Success;
						}
					}
					// With no target, the value passed to ChangeClosesTarget grows from 10 to
					// 10000 once the queue is empty, that is, while heading to the last waypoint.
					if( aiController.TargetController == null ){
						float angle = 10f;
						if (naviTable.Count <= 0) {
							angle = 10000f;
						}
						Ire.MoveController enemmyController = behaviorTree.ChangeClosesTarget (angle);

						if (enemmyController != null) {
							aiController.SetTargetController (enemmyController);
							return TaskStatus.Success;
						}
					}
				} else {
					if ( isArrive () ) {
						if (!NextTarget ()) {
							aiController.Stop ();
							return TaskStatus.Success;
						}
					}
				}
			}
			return TaskStatus.Running;
		}

		/// <summary>
		/// Dequeues until it finds a usable waypoint, recursing past null entries and, for players,
		/// past Mothers not in Idle, Detect or Attack. On success it sets movePoint, resets
		/// moveTimer and issues the move. An empty queue clears the target and point and returns
		/// false.
		/// </summary>
		bool NextTarget(){

			if (naviTable == null || naviTable.Count <= 0) {
				targetObject = null;
				targetMother = null;
				movePoint = null;
				return false;
			}
			targetObject = naviTable.Dequeue ();
			if (targetObject == null) {
				return NextTarget ();
			}
			if (isPlayer) {
				targetMother = targetObject.GetComponent<Ire.Mother> ();
				if (targetMother.CurState != Ire.Mother.State.Idle && 
				    targetMother.CurState != Ire.Mother.State.Detect &&   
				    targetMother.CurState != Ire.Mother.State.Attack ) {
					return NextTarget ();
				}
			}
			movePoint = targetObject.transform.position;
			moveTimer.Reset ();
			moveContinue ();
			return true;
		}

		void moveContinue(){
			if (movePoint != null) {
				// A null movePoint stops the controller instead of moving it.
				aiController.MoveTo (movePoint.Value, new Vector2 (0, 1), aiController.speedRun, 2f, true, Command.Run);
			} else {
				aiController.Stop ();
			}
		}

		/// <summary>
		/// Measures distance on the XZ plane against BreakTargetDistance. Callers reach it only
		/// after movePoint has been set.
		/// </summary>
		bool isArrive(){
			Transform t = transform;
			Vector3 pos = new Vector3 (t.position.x, 0, t.position.z);
			Vector3 targetPos = new Vector3 (movePoint.Value.x, 0, movePoint.Value.z);
			float distance = Vector3.Distance (pos, targetPos);
		
			return (distance <= BreakTargetDistance) ? true : false ;
		}

		/// <summary>
		/// Only the wait and return flags are cleared; the waypoint queue and current target carry
		/// over into the next run.
		/// </summary>
		public override void OnEnd(){
			isPlayerWait = false;
			isReturn = false;
		}
	}
}
