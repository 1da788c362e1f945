/*
 * Per-character damage and kill counts, sent in Req_FailQuest.comrade_combat_datas.
 */
namespace BMNet
{
	public class ComradeCombatData
	{
		public long character_sn;
		public int damageByCorrupt;
		public int killByCorrupts;
	}
}
