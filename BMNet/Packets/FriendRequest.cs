/*
 * Names the target by both name and serial number; the answer returns request entries as
 * FriendsData.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_FRIEND_REQUEST_REQ
	public class Req_FriendRequest : RequestBase
	{
		public string character_name_res;
		public long character_sn_res;
	}

	// PROTOCOL_FRIEND_REQUEST_RES
	public class Res_FriendRequest : ResponseBase
	{
		public List<FriendsData> request_data;
	}
}
