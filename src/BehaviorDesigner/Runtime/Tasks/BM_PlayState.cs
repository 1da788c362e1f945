/*
 * Action that plays one animation state and, depending on its flags, dashes forward or turns to
 * gaze at the target while the state runs. On the first tick it optionally rotates by
 * customAngleTarget, starts a 500 ms motion timer and plays the state, with special handling for
 * potion and evade names. After that timer, the task succeeds once the animator has left the
 * state. A paused tree, or ExitWhenEnemyFound with a target present, ends it at once, and OnEnd
 * undoes the custom rotation if it was applied.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks {
	[HelpURL("http://www.opsive.com/assets/BehaviorDesigner/documentation.php?id=22")]
	[TaskIcon("{SkinColor}InverterIcon.png")]
	[System.Serializable]
	public class BM_PlayState : BM_ActionBase
	{
		public bool isGazeTarget; //Gaze
		public bool isDashToTarget; //Dash
		public float dashReadyMS; 
		public float dashMS=0;
		public int customAngleTarget;
		public string ani_state = string.Empty;
		public float gazeSpeed = 80;
		public float dashSpeed = 5;
		public bool ExitWhenEnemyFound;
		public int GazeFoolTimeMS = 0;
		public int GazeDuringMS = 0;

		BehaviorTimer motionTimer;
		BehaviorTimer dashReadyTimer;
		BehaviorTimer maxGazeDuring;
		BehaviorTimer gazeFoolTimeTimer;
	

		public override void OnAwake(){
			base.OnAwake ();
			dashReadyTimer = new BehaviorTimer (dashReadyMS);
			// A GazeDuringMS of zero or less means gazing never times out.
			maxGazeDuring = new BehaviorTimer(GazeDuringMS <= 0? int.MaxValue : GazeDuringMS );
			gazeFoolTimeTimer = new BehaviorTimer(GazeFoolTimeMS);
		}

		public override void OnStart(){
			aiController.Stop ();
			motionTimer = null;		
			dashReadyTimer.Reset();
			maxGazeDuring.Reset ();
			gazeFoolTimeTimer.Reset();
			behaviorTree.SearchTargetController ();
			// When useCensored is set, "UsePortion" is swapped for "UsePortionKids". The field
			// keeps the new name for later runs.
			if( Ire.GameCore.useCensored ){
				if (ani_state.Equals ("UsePortion")) {
					ani_state = "UsePortionKids";
				}
			}
			// The gaze turn speed is capped at 200.
			gazeSpeed = gazeSpeed > 200 ? 200 : gazeSpeed;
			base.OnStart ();
		}

		protected override TaskStatus Update() {
			if (behaviorTree.IsPaused) {
				return TaskStatus.Success;
			}

			bool animationEnd = false;
			if (motionTimer != null) {
				animationEnd = motionTimer.Update (deltaTime);
			}

			bool checkReady = dashReadyTimer.Update(deltaTime);
			bool checkGazeReady = gazeFoolTimeTimer.Update(deltaTime);
			bool checkGazeEnd = false;
			// The gaze duration only counts down after the GazeFoolTimeMS delay has passed.
			if (checkGazeReady) {
				checkGazeEnd = maxGazeDuring.Update (deltaTime);
			}

			if (aiController.TargetController != null && ExitWhenEnemyFound ) {
				return TaskStatus.Success;
			}

			if (motionTimer == null) {
				if( customAngleTarget != 0){
					aiController.CachedTransform.Rotate (0, customAngleTarget, 0);
				}

				motionTimer = new BehaviorTimer (500);
			
				// An evade state is played only if the point 5 units toward the direction named in
				// the state (forward, back, left or right) is on ground. Its name is hashed as
				// given, without the base layer prefix.
				if (ani_state.IndexOf ("UsePortion") >= 0) {
					aiController.CharacterAnimation.UsePortion ();
				} else if (ani_state.IndexOf ("Evade") >= 0) {
					if (aiController.enableFlee) {
						Vector3 pos = aiController.CachedTransform.position;
						string state = ani_state.ToLower ();
						if (state.Contains ("forward")) {
							pos += ((aiController.CachedTransform.forward) * 5f);
						} else if (state.Contains ("back")) {
							pos -= ((aiController.CachedTransform.forward) * 5f);
						} else if (state.Contains ("left")) {
							pos -= ((aiController.CachedTransform.right) * 5f);
						} else if (state.Contains ("right")) {
							pos += ((aiController.CachedTransform.right) * 5f);
						}
						if (Ire.Util.IsOnGround (pos)) {
							animator.Play (Animator.StringToHash (ani_state), 0);
						}
					}
				} else if (animator != null) {
					animator.Play (Animator.StringToHash ("Base Layer." + ani_state), 0);
				}
			} else if (animationEnd && animator != null) {
				// Success comes once the current state no longer matches ani_state; while it still
				// matches, the task keeps running.
				if (animator.GetCurrentAnimatorStateInfo (0).fullPathHash != Animator.StringToHash ("Base Layer." + ani_state)) {
					return TaskStatus.Success;
				}
			}

			if (isDashToTarget) {
				// The dash moves forward at dashSpeed after the ready delay and while
				// dashReadyTimer.OverTime() stays within dashMS. At all other times the actor is
				// held still.
				if (checkReady && dashReadyTimer.OverTime() <= dashMS ) {
					if (!aiController.CharacterAnimation.IsEvading ()) {
						aiController.Move (aiController.CachedTransform.forward.normalized * dashSpeed);
					}
				} else {
					aiController.Move (Vector3.zero);
				}
			}

			if (isGazeTarget && aiController.TargetController != null && !checkGazeEnd ) {
				if (checkGazeReady) {
					float angle = GetTargetAngle ();
					// Within plus or minus 10 degrees no turn is made. Outside that range, the
					// actor turns by gazeSpeed * deltaTime in the sign of the angle.
					if (angle > 10f) {
						aiController.CachedTransform.Rotate (0, gazeSpeed * deltaTime, 0);
					} else if (angle < -10f) {
						aiController.CachedTransform.Rotate (0, -gazeSpeed * deltaTime, 0);
					}
				}
			}

			return TaskStatus.Running;
		}

		float GetTargetAngle(){
			Vector3 dir = aiController.TargetController.CachedTransform.position - aiController.CachedTransform.position;
			return behaviorTree.Angle (aiController.CachedTransform.forward, dir);
		}

		public override void OnEnd(){
			// The rotation is undone only if the first tick ran, because that tick is where it was
			// applied.
			bool rotated = motionTimer != null;
			motionTimer = null;
			base.OnEnd ();
			if (rotated && customAngleTarget != 0) {
				aiController.CachedTransform.Rotate (0, -customAngleTarget, 0);
			}
		}
	}
}
