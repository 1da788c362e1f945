/*
 * Asks for preset slots by count; the answer returns only the remaining gold.
 */
namespace BMNet
{
	// PROTOCOL_ADD_PRESET_SLOT_REQ
	public class Req_AddPresetSlot : RequestBase
	{
		public int presetslot_count;
	}

	// PROTOCOL_ADD_PRESET_SLOT_RES
	public class Res_AddPresetSlot : ResponseBase
	{
		public int remain_gold;
	}
}
