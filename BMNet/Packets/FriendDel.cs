/*
 * Removes a friend by serial number; the answer returns the friend list and its current count.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_FRIEND_DEL_REQ
	public class Req_FriendDel : RequestBase
	{
		public long character_sn_friend;
	}

	// PROTOCOL_FRIEND_DEL_RES
	public class Res_FriendDel : ResponseBase
	{
		public List<FriendsData> friends_data;
		public int friends_current_count;
	}
}
