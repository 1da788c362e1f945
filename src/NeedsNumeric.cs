namespace BehaviorDesigner.Runtime.Tasks
{
	/// <summary>
	/// BM_NeedsBase 의 조건으로 비교할 수치 (BM_Determine.CanExecute)
	/// </summary>
	public enum NeedsNumeric
	{
		NONE = 0,					// 조건 없음
		TARGET_DISTANCE,			// 타겟까지의 거리
		TARGET_ANGLE,				// 타겟 방향 각도
		TARGET_ANGLE_ABS,			// 타겟 방향 각도 (절대값)
		MY_ANGLE_FROM_TARGET_ABS,	// 타겟이 보는 방향에서 나의 각도
		MY_ANGLE_FROM_PLAYER_ABS,	// 플레이어가 보는 방향에서 나의 각도
		MY_HP,
		TARGET_HP,
		MY_HP_PER,
		TARGET_HP_PER,
		RANDOM_FLOAT_1,				// 0~1 난수
		AM_I_FRIEND,				// 플레이어 편이면 1
		FOUND_TARGET,				// 감지 거리 안에 타겟이 있으면 1
		PLAYER_DISTANCE,
		MY_LEVEL,
		TARGET_LEVEL,
		MY_STATUS,
		TARGET_STATUS,
		TARGET_IS_CHARACTER,
		MY_STANCE,
		IS_GAME_END,
		GAME_PROCESS,
		TRUE_COUNT,
		MY_STAMINA,
		SKILL_ENABLE,
		NEAR_ENEMY_COUNT,
		POTION_COUNT,
		TARGET_DEFENSE_POWER,
		TARGET_ATTACK_POWER,
		TARGET_IS_TARGET_ME,
		TARGET_IS_BOSS,
		TARGET_MON_INDEX,
		FATAL_TARGET,
		LOOP_COUNT,					// 반복 횟수 (BM_NeedsBase 가 직접 비교)
	}
}
