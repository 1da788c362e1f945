namespace Ire
{
	/// <summary>
	/// 데스매치 특수 이벤트 (RPC 로 전달, 보너스 점수)
	/// 번호는 방송 메시지 DEATHMATCHBROADCAST1 ~ 6 순서
	/// </summary>
	public enum MatchEvent
	{
		Assist,			// 어시스트 (점수 없음)
		KillAll,		// 전멸
		ChainKill,		// 연속 처치
		KillSlaughter,	// 연속 처치 중인 적 처치
		FirstKill,		// 첫 처치
		FatalDeath,		// 부위 공격 후 처치
		Backstab,		// 백어택 처치
	}
}
