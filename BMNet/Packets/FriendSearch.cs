/*
 * Searches by character name; the answer holds a single FriendsData, not a list.
 */
namespace BMNet
{
	// PROTOCOL_FRIEND_SEARCH_REQ
	public class Req_FriendSearch : RequestBase
	{
		public string character_name;
	}

	// PROTOCOL_FRIEND_SEARCH_RES
	public class Res_FriendSearch : ResponseBase
	{
		public FriendsData search_data;
	}
}
