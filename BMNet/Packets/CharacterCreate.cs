/*
 * Sends a name, an int device type and a byte weapon item type. The answer returns the character,
 * its achievement list and strore_key.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_CHARACTER_CREATE_REQ
	public class Req_CharacterCreate : RequestBase
	{
		public int device_type;
		public string character_name;
		public byte weapon_item_type;
	}

	// PROTOCOL_CHARACTER_CREATE_RES
	public class Res_CharacterCreate : ResponseBase
	{
		public LoginCharacterData character_data;
		public List<MyAchievementData> achievement_list;
		public string strore_key;
	}
}
