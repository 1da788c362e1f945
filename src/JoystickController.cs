using UnityEngine;

namespace Ire
{
	/// <summary>
	/// 이동 스틱. 누른 자리에서 민 방향과 거리(반지름에 대한 비율)를 패드 바인딩의 이동 입력으로 전한다.
	/// </summary>
	public class JoystickController : VirtualInput
	{
		public float radius = 64f;

		Vector2 center;

		protected override void OnDown(Vector2 pos)
		{
			center = pos;
			binding.Move(Vector2.zero);
		}

		protected override void OnMove(Vector2 pos)
		{
			// GUI 좌표는 아래로 갈수록 y 가 커진다.
			Vector2 dir = new Vector2(pos.x - center.x, center.y - pos.y) / radius;
			if (dir.magnitude > 1f)
			{
				dir.Normalize();
			}
			binding.Move(dir);
		}

		protected override void OnUp(Vector2 pos)
		{
			binding.Move(Vector2.zero);
		}
	}
}
