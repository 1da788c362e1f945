/*
 * Moves a camera above the segment from start to end, to the point nearest the watched player,
 * easing there each frame and turning to face the player. A dead or missing target is replaced
 * before each move.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Ire
{
	/// <summary>
	/// 플레이어가 죽은 동안의 관전 카메라.
	/// start~end 선 위에서 살아 있는 다른 플레이어를 따라 움직이며 바라본다. ChangeTarget 으로 다음 플레이어로 바꾼다.
	/// </summary>
	public class LineCamera : MonoBehaviour
	{
		const float HEIGHT = 6f;
		const float DAMPING = 2f;

		CameraMan cameraMan;
		Vector3 start;
		Vector3 end;

		MoveController target;
		Transform cachedTransform;

		public void Init(CameraMan camera_man, Vector3 start, Vector3 end)
		{
			cameraMan = camera_man;
			this.start = start;
			this.end = end;

			cachedTransform = transform;
			target = null;

			ChangeTarget();
		}

		// 살아 있는 다음 플레이어를 봅니다.
		public void ChangeTarget()
		{
			List<MoveController> players = new List<MoveController>();

			MoveController[] controllers = FindObjectsOfType<MoveController>();
			for (int i = 0; i < controllers.Length; ++i)
			{
				MoveController controller = controllers[i];
				if (controller.CompareTag("Player") && controller.HP != null && controller.HP.IsAlive)
				{
					players.Add(controller);
				}
			}

			if (players.Count == 0)
			{
				target = null;
				return;
			}

			// IndexOf returns -1 when the old target is gone, which picks the first living player;
			// otherwise it picks the next player, wrapping from last to first.
			int index = players.IndexOf(target);
			target = players[(index + 1) % players.Count];
		}

		void LateUpdate()
		{
			if (cachedTransform == null)
				return;

			if (target == null || target.HP == null || target.HP.IsAlive == false)
			{
				ChangeTarget();
			}

			// With no living player, the camera looks at the midpoint of the segment.
			Vector3 look = (target != null) ? target.CachedTransform.position : (start + end) * 0.5f;

			// 선 위에서 대상과 가장 가까운 점
			Vector3 line = end - start;
			// Projects look onto the segment and clamps t to 0..1. With start (0,0,0), end
			// (10,0,0) and look (4,0,3), t = 40/100 = 0.4, so the camera aims for (4,6,0). A
			// zero-length segment uses start.
			float t = (line.sqrMagnitude > 0f) ? Mathf.Clamp01(Vector3.Dot(look - start, line) / line.sqrMagnitude) : 0f;
			Vector3 pos = start + line * t + Vector3.up * HEIGHT;

			cachedTransform.position = Vector3.Lerp(cachedTransform.position, pos, Mathf.Clamp01(Time.deltaTime * DAMPING));

			Vector3 dir = look - cachedTransform.position;
			if (dir != Vector3.zero)
			{
				cachedTransform.rotation = Quaternion.LookRotation(dir);
			}
		}
	}
}
