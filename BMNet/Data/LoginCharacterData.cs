/*
 * The logged-in character's exp, currencies and guild, as Res_CharacterCreate returns it in
 * character_data.
 */
namespace BMNet
{
	public class LoginCharacterData
	{
		public long character_sn;
		public string character_name;
		public long character_exp;
		public int character_gold;
		public int character_bone;
		public int character_gem;
		public int character_mileage;
		public string guild_name;
		public int guild_emblem;
	}
}
