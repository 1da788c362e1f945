// Stand-in for the game's server: a guild raid's game: entered while the guild's raid boss is up (Req_GuildRaidBossCreate), its damage and drops counted when it ends (Req_GuildRaidBossFinish).
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using BMNet;

namespace GameServer
{
	public partial class Handlers
	{
		// A raid game against the guild's boss while it is up, within the member's tries: the boss (the monster of the raid's
		// index) carries the raid's drop items; the members summoned along (within their help chances) don't come along.
		ResponseBase GuildRaidBossCreate(Session session, Req_GuildRaidBossCreate req)
		{
			Account account = Character(session);
			Guild guild;
			GuildMember member = MemberOf(account, out guild);
			JsonNode row;
			if (member == null || RaidState(guild.Raid, out row) != 1 || guild.Raid.BossIndex != req.boss_index
				|| guild.Raid.Difficulty != req.boss_level || member.RaidPlays >= GameData.Int(row, "LimitBattleCount"))
				return Refuse();
			List<GuildMember> helpers = (req.friends ?? new List<long>()).Select(sn => guild.Members.Find(m => m.CharacterSn == sn)).ToList();
			if (helpers.Any(h => h == null || h == member || h.RaidSummoned >= GameData.Int(row, "LimitHelpChance")))
				return Refuse();
			foreach (GuildMember helper in helpers)
				helper.RaidSummoned++;
			member.RaidPlays++;

			account.PlayingRaid = req.boss_index;
			account.PlayingDrops = new List<ItemData>();
			SpawnBossData boss = new SpawnBossData { uid = "B1", spawner_type = SpawnerType.Boss, index = req.boss_index, drop_items = new List<ItemData>() };
			foreach (int index in GameData.Ints(row, "DropItems"))
			{
				ItemData drop = new ItemData { item_index = index, item_count = 1 };
				boss.drop_items.Add(drop);
				account.PlayingDrops.Add(drop);
			}
			Res_GuildRaidBossCreate res = new Res_GuildRaidBossCreate();
			res.comrade_data = new List<SpawnComradeData>();
			res.boss_data = new List<SpawnBossData> { boss };
			return res;
		}

		// The raid game ended, won or lost: its damage goes to the raid's boss (to what health it has left) and to the
		// member's attack points (to the raid's most per game), the helpers' to their help points; the drops picked up
		// go to the inventory. The answer tells the raid's damage in all.
		ResponseBase GuildRaidBossFinish(Session session, Req_GuildRaidBossFinish req)
		{
			Account account = Character(session);
			Guild guild;
			GuildMember member = MemberOf(account, out guild);
			JsonNode row = guild == null || guild.Raid == null ? null : data.GuildRaid(guild.Raid.BossIndex, guild.Raid.Difficulty);
			if (member == null || row == null || account.PlayingRaid != guild.Raid.BossIndex || req.attack_damage < 0)
				return Refuse();
			account.PlayingRaid = 0;

			long health = (long)row["TotalHealthPoint"];
			int most = GameData.Int(row, "MaxContribution");
			guild.Raid.Damage = System.Math.Min(health, guild.Raid.Damage + req.attack_damage);
			int helped = 0;
			foreach (GuildBossDamageData help in req.helper ?? new List<GuildBossDamageData>())
			{
				GuildMember helper = guild.Members.Find(m => m.CharacterSn == help.character_sn);
				if (helper != null)
					helper.RaidHelp += System.Math.Min(most, help.attack_damage);
				helped += help.attack_damage;
			}
			member.RaidAttack += System.Math.Min(most, req.attack_damage - helped);

			Res_GuildRaidBossFinish res = new Res_GuildRaidBossFinish();
			res.achieve_update_datas = new List<MyAchievementData>();
			res.total_damage = (int)guild.Raid.Damage;
			res.total_remain_items = PickedDrops(account, req.items_drop);
			return res;
		}
	}
}
