/*
 * Request sends expedition_index and plunder_name; the response returns one ExpeditionInfo,
 * expedition.
 */
namespace BMNet
{
	// PROTOCOL_PLUNDER_DEFENDER_END_REQ
	public class Req_PlunderDefenderEnd : RequestBase
	{
		public int expedition_index;
		public string plunder_name;
	}

	// PROTOCOL_PLUNDER_DEFENDER_END_RES
	public class Res_PlunderDefenderEnd : ResponseBase
	{
		public ExpeditionInfo expedition;
	}
}
