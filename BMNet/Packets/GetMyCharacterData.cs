/*
 * Request sends only device_type; the response bundles character, achievement and push data with
 * several counters. Field names are the JSON keys, so strore_key and lete_count must keep their
 * spelling.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_GET_MY_CHARACTER_DATA_REQ
	public class Req_GetMyCharacterData : RequestBase
	{
		public int device_type;
	}

	// PROTOCOL_GET_MY_CHARACTER_DATA_RES
	public class Res_GetMyCharacterData : ResponseBase
	{
		public LoginCharacterData character_data;
		public List<MyAchievementData> achievement_list;
		public string strore_key;
		public MyPushAgreeData push_data;
		public int ad_count;
		public bool is_today_first_login;
		public int attend_count;
		public int lete_count;
	}
}
