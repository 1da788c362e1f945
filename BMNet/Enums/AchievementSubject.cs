namespace BMNet
{
	public enum AchievementSubject
	{
		None = 0,
		GAME_PLAY = 1,
		SKILL = 2,
		Fatality = 3,
		KillObjectCount = 4,
		SummonCount = 5,
		SummonCompanion = 6,
		AS_QUEST_AREA_MAX = 7,
		AS_WORLDBOSS = 8,
		Completion_Quest_Count = 9,
		Completion_Die_Count = 10,
		Completion_Revive_Witout_Missing = 11,
		Completion_Back_Attack = 12,
		Completion_Weakness_KillMonster = 13,
		Completion_Legnum_Hit = 14,
		Completion_Object_Break_Wether_One_Hit_Or_Not = 15,
		Completion_Use_Portion = 16,
		Completion_Use_Skill = 17,
		Completion_Drag_and_Drop_KillMonster = 18,
		Completion_ObjectDamge_KillMonster = 19,
		Witout_Missing_NPCHit = 20,
		Completion_SiegeWeapon = 21,
		Completion_Random_Combo = 22,
		EVENT_ITEM_JOIN = 23,
		EVENT_DISASSEMBLE = 24,
		EVENT_ITEM_ENCHANT_REG = 25,
		EVENT_ITEM_ENCHANT_DEL = 26,
		EVENT_EXPEDITION_BUFF = 27
	}
}
