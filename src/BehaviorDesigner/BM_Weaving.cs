/*
 * Moves the character backward from its facing in separate legs while turning it toward its
 * target. OnStart sets the leg count and the first point. Update turns the character each frame
 * and takes a new leg on arrival or when the over-timer expires. It returns Success when the legs
 * run out, the target leaves the distance band or the character cannot move. It returns Failure
 * when weaving is disabled, there is no target or point, or the target is dead.
 */
using UnityEngine;
using System;

namespace BehaviorDesigner
{
	namespace Runtime.Tasks
	{
		[TaskIcon("{SkinColor}WaitIcon.png")]
        [HelpURL("http://www.opsive.com/assets/BehaviorDesigner/documentation.php?id=22")]
		public class BM_Weaving : BM_ActionBase
		{
			public int maxTimeMS = 10000;
			public int loopCount = 2;
			public bool isLoopRandomIntheSet = false;
			public float weavingWidth = 3f;
			public float remainMinTargetDistance = 2f;
			public float remainMaxTargetDistance = 20f;
			public bool isGuarding = false;
			public bool isLance = false;

			MoveInfo where = default(MoveInfo);
			BehaviorTimer overTimer;
			private int _loopCount;

			public override void OnAwake()
			{
				base.OnAwake();
				overTimer = new BehaviorTimer(maxTimeMS);
			}

			public override void OnStart()
			{
				overTimer.Reset();
				// With loopCount 2 and random on, this is 2 minus Range(0,2), giving 1 or 2 legs;
				// with random off it is always 2.
				_loopCount = loopCount - (isLoopRandomIntheSet ? UnityEngine.Random.Range(0, loopCount) : 0);
				SetMovePoint();

				base.OnStart();
			}

			public override void OnPause(bool paused)
			{
				// On unpause it re-issues the stored move, but only if a point exists and the
				// character is neutral and movable.
				if (!paused && where.pos != Vector3.zero && behaviorTree.IsNeutral() && behaviorTree.IsMovable())
					aiController.MoveTo(where.pos, where.runAni, aiController.speedWalk, 1f, false, where.cmd);

				base.OnPause(paused);
			}

			protected override TaskStatus ReturnSuccess()
			{
				if (!behaviorTree.IsMovable())
				{
					aiController.Stop();
					return TaskStatus.Success;
				}

				return base.ReturnSuccess();
			}

			protected override TaskStatus Update()
			{
				if (!behaviorTree.IsMovable())
				{
					aiController.Stop();
					return TaskStatus.Success;
				}

				if (aiController.enableWeaving == false)
					return TaskStatus.Failure;
				if (aiController.TargetController == null)
					return TaskStatus.Failure;

				// A zero position means WhereToGo found no movable point.
				if (where.pos == Vector3.zero)
					return TaskStatus.Failure;

				float distance = aiController.GetTargetDistance();
				// Success once the target is closer than the minimum or farther than the maximum;
				// the default band is 2 to 20.
				if (distance < remainMinTargetDistance || distance > remainMaxTargetDistance)
					return TaskStatus.Success;

				if (aiController.TargetController.HP.IsAlive)
				{
					// The over-timer caps each leg at maxTimeMS; arriving and timing out both
					// start the next leg.
					if (isArrive() || overTimer.Update(deltaTime))
					{
						if (!SetMovePoint())
							return TaskStatus.Success;
					}

					// Rotating by the signed angle turns the facing fully onto the target in one
					// step: forward +Z with the target at +X rotates by 90.
					var angle = behaviorTree.Angle(aiController.CachedTransform.forward, (aiController.TargetController.CachedTransform.position - aiController.CachedTransform.position));
					aiController.CachedTransform.Rotate(0f, angle, 0f);

					if (isGuarding)
					{
						aiController.SetCommand(aiController.CachedTransform.forward, where.cmd, false);
					}

					return TaskStatus.Running;
				}

				aiController.Stop();
				return TaskStatus.Failure;
			}

			float GetSpeed(float speedRun)
			{
				if (aiController.CharacterAnimation is Ire.LanceComradeAnimation
				     || aiController.CharacterAnimation is Ire.LancePlayerAnimation)
				{
					float stance = animator.GetFloat("Stance");
					if (stance == 1)
						return speedRun * 0.5f;
					else
						return speedRun;
				}
				else
				if (isGuarding)
					return speedRun * 0.5f;
				else
					return speedRun;
			}

			bool IsThereAnyone(Vector3 pos)
			{
				return false;
			}

			/// <summary>
			/// The leg count is decremented before a point is picked; the method returns false when
			/// no legs remain or no point is found.
			/// </summary>
			bool SetMovePoint()
			{
				if (_loopCount <= 0)
					return false;
				_loopCount--;

				where = WhereToGo();
				if (where.pos == Vector3.zero)
					return false;

				aiController.MoveTo(where.pos, where.runAni, aiController.speedWalk, 1f, false, where.cmd);
				return true;
			}
				
			/// <summary>
			/// Targets a point behind the current facing, with the weaving width reduced by the
			/// character's radius. The command is Hold when guarding and Run otherwise, and lance
			/// mode forces Run.
			/// </summary>
			MoveInfo WhereToGo()
			{
				MoveInfo where;
				Command cmd = (isGuarding == true) ? Command.Hold : Command.Run;

				where = default(MoveInfo);
				where.cmd = cmd;
				where.speed = aiController.speedWalk;
				where.runAni = new Vector2 (-1f, 0f);
				where.pos = Ire.Util.GetMovablePoint (
					aiController.CachedTransform.position, -aiController.CachedTransform.forward,
					90f, 30f, weavingWidth - aiController.GetRadius ());
				
				if (isLance)
					where.cmd = Command.Run;
				return where;
			}

			/// <summary>
			/// Compares only the horizontal positions, so height differences are ignored; within
			/// 0.5 counts as arrived.
			/// </summary>
			bool isArrive()
			{
				Vector3 pos1, pos2;
				float distance;
				Vector3 pos = transform.position;
				pos1 = new Vector3 (pos.x, 0f, transform.position.z);
				pos2 = new Vector3 (where.pos.x, 0f, where.pos.z);
				distance = Vector3.Distance (pos1, pos2);

				return distance <= 0.5f;
			}

			/// <summary>
			/// Stops movement, and clears the stored point only while a target is still set.
			/// </summary>
			public override void OnEnd()
			{
				aiController.Stop();
				base.OnEnd();
				if (aiController.TargetController != null)
					where = default(MoveInfo);
			}
		}
	}
}
