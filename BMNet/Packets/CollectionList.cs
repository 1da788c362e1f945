/*
 * The request adds no fields; the answer splits the CollectionData entries into weapon, armor and
 * accessory lists.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_COLLECTION_LIST_REQ
	public class Req_CollectionList : RequestBase
	{
	}

	// PROTOCOL_COLLECTION_LIST_RES
	public class Res_CollectionList : ResponseBase
	{
		public List<CollectionData> weapon_data;
		public List<CollectionData> armor_data;
		public List<CollectionData> accessory_data;
	}
}
