using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
	/// <summary>
	/// AI 가 이동할 곳과 이동 방식 (AIController.MoveTo 에 넘긴다).
	/// </summary>
	public struct MoveInfo
	{
		public Vector3 pos;		// 목적지
		public Vector2 runAni;	// 달리기 애니메이션 방향
		public float speed;		// 이동 속도
		public Command cmd;		// 이동 중 명령
	}
}
