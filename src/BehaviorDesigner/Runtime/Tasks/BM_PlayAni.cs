/*
 * Action that waits for the tree to be neutral, clears the character's animation state and plays
 * ani_state on the base layer. Once playback has started, it succeeds the next time the tree is
 * neutral.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks {
	[HelpURL("http://www.opsive.com/assets/BehaviorDesigner/documentation.php?id=22")]
	[TaskIcon("{SkinColor}WaitIcon.png")]
	public class BM_PlayAni : BM_ActionBase {
		public string ani_state = string.Empty;

		bool playing = false;

		public override void OnStart(){
			base.OnStart ();
			playing = false;
		}

		protected override TaskStatus Update() {

			if (!playing) {
				if (behaviorTree.IsNeutral ()) {
					aiController.CharacterAnimation.ClearAll ();
					// The name is hashed with the "Base Layer." prefix added, so ani_state holds
					// the bare state name.
					animator.Play (Animator.StringToHash ("Base Layer." + ani_state), 0);
					playing = true;
				}
			} else {
				if (behaviorTree.IsNeutral()) {
					return TaskStatus.Success;
				}
			}
			return TaskStatus.Running;
		}

		public override void OnEnd(){
			playing = false;
		}
	}
}
