/*
 * Starts a world boss fight by index and byte grade. The answer returns buffs, boss and comrade
 * spawns, the boss index and the remaining bone.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_WORLDBOSS_QUEST_CREATE_REQ
	public class Req_CreateWorldboss : RequestBase
	{
		public int boss_index;
		public byte boss_grade;
	}

	// PROTOCOL_WORLDBOSS_QUEST_CREATE_RES
	public class Res_CreateWorldboss : ResponseBase
	{
		public List<CharacterBuff> character_buff;
		public List<SpawnBossData> boss_data;
		public List<SpawnComradeData> comrade_data;
		public int boss_index;
		public int remain_bone;
	}
}
