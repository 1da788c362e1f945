/*
 * Another player's character with guild and login flag, where wear_item lists its worn items as
 * full InventoryData.
 */
using System.Collections.Generic;

namespace BMNet
{
	public class OtherCharacterData
	{
		public long character_sn;
		public string character_name;
		public long character_exp;
		public string guild_name;
		public int guild_emblem;
		public bool is_login;
		public List<InventoryData> wear_item;
	}
}
