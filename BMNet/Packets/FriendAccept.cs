/*
 * Accepts or declines the request named by request_sn. The answer returns the friend list and its
 * current count.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_FRIEND_ACCEPT_REQ
	public class Req_FriendAccept : RequestBase
	{
		public bool is_accept;
		public long request_sn;
	}

	// PROTOCOL_FRIEND_ACCEPT_RES
	public class Res_FriendAccept : ResponseBase
	{
		public List<FriendsData> friends_data;
		public int friends_current_count;
	}
}
