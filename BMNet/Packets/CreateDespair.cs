/*
 * Starts a despair run by index and byte level. The answer returns buffs and the object, monster
 * and comrade spawn lists, with no boss or item box list.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_DESPAIR_QUEST_CREATE_REQ
	public class Req_CreateDespair : RequestBase
	{
		public int despair_index;
		public byte despair_lev;
	}

	// PROTOCOL_DESPAIR_QUEST_CREATE_RES
	public class Res_CreateDespair : ResponseBase
	{
		public List<CharacterBuff> character_buff;
		public List<SpawnObjectData> object_data;
		public List<SpawnMonsterData> monster_data;
		public List<SpawnComradeData> comrade_data;
	}
}
