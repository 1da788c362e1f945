/*
 * Starts a crack from an index, a byte level and friends given as long values. The answer returns
 * the index, buffs, and comrade and boss spawns.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_CRACK_QUEST_CREATE_REQ
	public class Req_CreateCrack : RequestBase
	{
		public int crack_index;
		public byte crack_level;
		public List<long> friends;
	}

	// PROTOCOL_CRACK_QUEST_CREATE_RES
	public class Res_CreateCrack : ResponseBase
	{
		public int crack_index;
		public List<CharacterBuff> character_buff;
		public List<SpawnComradeData> comrade_data;
		public List<SpawnBossData> boss_data;
	}
}
