/*
 * Starts a salvation run from a quest index, level, bone to use and a target character. The answer
 * returns buffs, a single corrupt spawn held as SpawnComradeData, and the remaining bone.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_SALVATION_QUEST_CREATE_REQ
	public class Req_CreateSalvation : RequestBase
	{
		public int quest_index;
		public byte quest_level;
		public int use_bone;
		public long target_character_sn;
	}

	// PROTOCOL_SALVATION_QUEST_CREATE_RES
	public class Res_CreateSalvation : ResponseBase
	{
		public List<CharacterBuff> character_buff;
		public SpawnComradeData corrupt_data;
		public int remain_bone;
	}
}
