/*
 * Starts a blood memory run by index. The answer echoes the index and returns buffs, boss spawns,
 * the rank list and the remaining bone.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_BLOODMEMORY_QUEST_CREATE_REQ
	public class Req_CreateBloodmemory : RequestBase
	{
		public int bm_index;
	}

	// PROTOCOL_BLOODMEMORY_QUEST_CREATE_RES
	public class Res_CreateBloodmemory : ResponseBase
	{
		public int bm_index;
		public List<CharacterBuff> character_buff;
		public List<SpawnBossData> boss_data;
		public List<BloodMemoryRankData> ranks;
		public int remain_bone;
	}
}
