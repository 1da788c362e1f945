namespace Ire
{
	/// <summary>
	/// 액션 타입 (MoveController.CreateAction 이 붙이는 Action 컴포넌트의 종류)
	/// </summary>
	public enum ActionType
	{
		None = 0,
		Body,			// 무기/몸에 붙어서 닿는 대상을 공격
		Break,			// 부위 파괴 공격
		Back,			// 후잡기 공격
		Shot,			// 직선으로 날아가는 발사체
		Throw,			// 포물선으로 던지는 발사체
		Homming,		// 대상을 쫓아가는 발사체
		Floor,			// 바닥에 깔리는 장판
		Gesture,		// 제스처
		Enclose,		// 주변 범위 공격
		Fatal,			// 치명타 공격
		SuddenDeath,	// 서든데스 장판
	}
}
