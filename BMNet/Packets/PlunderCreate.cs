/*
 * Request sends is_retake, target_character_sn, expedition_index and friends as long values; the
 * response returns expedition_index, eco_buff_remain_sec and comrade and object spawn lists, with
 * comrades typed as in GuildRaidBossCreate.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_PLUNDER_CREATE_REQ
	public class Req_PlunderCreate : RequestBase
	{
		public bool is_retake;
		public long target_character_sn;
		public int expedition_index;
		public List<long> friends;
	}

	// PROTOCOL_PLUNDER_CREATE_RES
	public class Res_PlunderCreate : ResponseBase
	{
		public int expedition_index;
		public int eco_buff_remain_sec;
		public List<SpawnComradeData> comrade_data;
		public List<SpawnObjectData> object_data;
	}
}
