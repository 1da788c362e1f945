namespace Ire
{
	/// <summary>
	/// 우편 발송 사유 (서버 post_type 값)
	/// </summary>
	public enum PostSendType
	{
		LOGIN = 1,				// 출석 보상
		RETURN,					// 복귀 보상
		DEPOSIT_CI,				// 적립 보상
		DEPOSIT_CO,
		DEPOSIT_GROW_I,
		DEPOSIT_GROW_O,
		RESCUE,					// 구조 보상
		SEND_HANDY,				// 퀘스트 도움 보상
		FINISH_QUEST_FRIEND,	// 친구가 퀘스트 완료
		FORCED,					// 친구 소환 보상
		FORCEX,
		GIFT_REQ_USE,			// 타락자 선물
		QUEST_REWARD,
		TAKEN_AWAY_MINEX,		// 약탈 (전부)
		TAKEN_AWAY_HELPX,		// 약탈 (절반)
		PURCHASE_GEM,			// 구매
		PURCHASE_KEY,
		PURCHASE_NEW_RECOVERY,
		PURCHASE_SALE,
		PURCHASE_SINGLE,
		APP_EVENT_REWARD_LIMIT1,	// 이벤트 보상
		APP_EVENT_REWARD_LIMIT2,
		APP_EVENT_REWARD_LIMIT3,
	}
}
