/*
 * Starts a quest from an index, a byte level and an int type. The answer returns buffs plus the
 * item box, object, monster and comrade spawn lists, which are DungeonInfoData's spawn kinds
 * without bosses and with comrades added.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_QUEST_CREATE_REQ
	public class Req_CreateQuest : RequestBase
	{
		public int quest_index;
		public byte quest_level;
		public int quest_type;
	}

	// PROTOCOL_QUEST_CREATE_RES
	public class Res_CreateQuest : ResponseBase
	{
		public List<CharacterBuff> character_buff;
		public List<SpawnItemBoxData> item_data;
		public List<SpawnObjectData> object_data;
		public List<SpawnMonsterData> monster_data;
		public List<SpawnComradeData> comrade_data;
	}
}
