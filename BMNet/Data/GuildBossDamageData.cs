/*
 * Pairs a character serial number with an attack_damage count.
 */
namespace BMNet
{
	public class GuildBossDamageData
	{
		public long character_sn;
		public int attack_damage;
	}
}
