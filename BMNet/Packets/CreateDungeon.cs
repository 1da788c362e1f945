/*
 * Starts a dungeon by index and level, paid with a TradeType. The answer returns buffs, a list of
 * DungeonInfoData spawn groups, the remaining gem and one item.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_DUNGEON_QUEST_CREATE_REQ
	public class Req_CreateDungeon : RequestBase
	{
		public int dungeon_index;
		public int dungeon_lev;
		public TradeType buy_type;
	}

	// PROTOCOL_DUNGEON_QUEST_CREATE_RES
	public class Res_CreateDungeon : ResponseBase
	{
		public List<CharacterBuff> character_buff;
		public List<DungeonInfoData> dungeonData;
		public int remain_gem;
		public ItemData item_data;
	}
}
