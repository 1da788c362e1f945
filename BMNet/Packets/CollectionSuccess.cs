/*
 * Sends a collection's type and grade as bytes, unlike CollectionData's ints, so those values must
 * fit in a byte. The answer returns the remaining gem and one buff.
 */
namespace BMNet
{
	// PROTOCOL_COLLECTION_SUCCESS_REQ
	public class Req_CollectionSuccess : RequestBase
	{
		public byte collection_type;
		public int collection_index;
		public byte collection_grade;
	}

	// PROTOCOL_COLLECTION_SUCCESS_RES
	public class Res_CollectionSuccess : ResponseBase
	{
		public int remain_gem;
		public CharacterBuff get_character_buff;
	}
}
