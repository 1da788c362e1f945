// Stand-in for the game's server: the camp sections' list requests (dungeons, cracks, salvation, despair and its ranking and reset, plunder, guilds), answered from the account.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using BMNet;

namespace GameServer
{
	public partial class Handlers
	{
		ResponseBase GetDungeonList(Session session, Req_GetDungeonList req)
		{
			Account account = Character(session);
			if (account == null)
				return Refuse();

			Res_GetDungeonList res = new Res_GetDungeonList();
			res.dungeon_list = account.Dungeons;
			return res;
		}

		ResponseBase CrackList(Session session, Req_CrackList req)
		{
			Account account = Character(session);
			if (account == null)
				return Refuse();

			Res_CrackList res = new Res_CrackList();
			res.cracks_data = Cracks(account);
			return res;
		}

		ResponseBase GetPlunder(Session session, Req_GetPlunder req)
		{
			Account account = Character(session);
			if (account == null)
				return Refuse();

			EndLeftFights(Account.Clock());
			Res_GetPlunder res = new Res_GetPlunder();
			res.plunder_massage = account.PlunderMessage;
			res.plunder = Plunders(account, Account.Clock());
			return res;
		}

		// The character's league; the season runs to the end of the week; its row of the league's ranking (none before its
		// first hunt); the corrupt players to hunt.
		ResponseBase GetSalvationList(Session session, Req_GetSalvationList req)
		{
			Account account = Character(session);
			if (account == null)
				return Refuse();

			Res_GetSalvationList res = new Res_GetSalvationList();
			res.league_type = account.SalvationLeague;
			res.remain_season_end_sec = SecondsToWeekEnd(DateTime.Now);
			res.my_rank = OwnSalvationRank(account);
			res.salvation_data = SalvationTargets(account);
			return res;
		}

		// The floor the character reached and its souls, in its league (the salvation one); the season runs to the end of
		// the week; no try made and no rank yet.
		ResponseBase GetDespairList(Session session, Req_GetDespairList req)
		{
			Account account = Character(session);
			if (account == null)
				return Refuse();

			Res_GetDespairList res = new Res_GetDespairList();
			res.floor_status = account.DespairFloor;
			res.soul_point = account.DespairSoul;
			res.try_count = account.DespairTries;
			res.league_type = account.SalvationLeague;
			res.remaind_sec = SecondsToWeekEnd(DateTime.Now);
			res.my_rank = DespairRanks(account.SalvationLeague).FindIndex(r => r.character_sn == account.CharacterSn) + 1;
			return res;
		}

		// The despair row whose tries and reset price hold for the character: the floor reached's (the first before any).
		JsonNode DespairRow(Account account)
		{
			List<JsonNode> floors = data.DespairFloors(account.SalvationLeague);
			return floors.Count == 0 ? null : floors[Math.Min(Math.Max(account.DespairFloor, 1), floors.Count) - 1];
		}

		// A league's despair ranking: the characters who cleared a floor, the highest floor first, then the most souls.
		List<DespairRankData> DespairRanks(int league)
		{
			return accounts.Values.Where(a => a.CharacterSn != 0 && a.SalvationLeague == league && a.DespairFloor > 0)
				.OrderByDescending(a => a.DespairFloor).ThenByDescending(a => a.DespairSoul)
				.Select((a, i) => new DespairRankData
				{
					rank_no = i + 1,
					character_sn = a.CharacterSn,
					character_name = a.CharacterName,
					guild_name = GuildName(a),
					guild_emblem = GuildEmblem(a),
					last_floor = a.DespairFloor,
					soul_point = a.DespairSoul,
				}).ToList();
		}

		ResponseBase DespairRankList(Session session, Req_DespairRankList req)
		{
			if (Character(session) == null)
				return Refuse();

			Res_DespairRankList res = new Res_DespairRankList();
			res.rank_list = DespairRanks(req.league_type);
			return res;
		}

		// The tries made given back, for the row's reset price in gem.
		ResponseBase ResetDespair(Session session, Req_ResetDespair req)
		{
			Account account = Character(session);
			JsonNode row = account == null ? null : DespairRow(account);
			if (row == null || account.DespairTries == 0 || account.Gem < GameData.Int(row, "ResetGem"))
				return Refuse();

			account.Gem -= GameData.Int(row, "ResetGem");
			account.DespairTries = 0;
			Res_ResetDespair res = new Res_ResetDespair();
			res.remain_gem = account.Gem;
			return res;
		}

		// The grade the character fights the boss at (its lowest until clears raise it), the highest reached, the clears at
		// that grade, and the wait for the next free level-down.
		ResponseBase GetWorldboss(Session session, Req_GetWorldboss req)
		{
			Account account = Character(session);
			int lowest, grade = WorldBossGrade(account, req.boss_index, out lowest);
			if (grade == 0)
				return Refuse();

			Res_GetWorldboss res = new Res_GetWorldboss();
			res.boss_grade = (byte)grade;
			res.boss_top_grade = (byte)Math.Max(grade, Lookup(account.WorldBossTopGrades, req.boss_index));
			res.clear_count = Lookup(account.WorldBossClears, req.boss_index);
			res.remain_free_level_down_sec = FreeLevelDownSec(account, req.boss_index);
			return res;
		}

		// The grade the character fights the boss at (its lowest until clears raise it), and that lowest; 0 for no character
		// or no such boss.
		int WorldBossGrade(Account account, int boss, out int lowest)
		{
			int grade;
			if (account == null || !data.WorldBosses().TryGetValue(boss, out lowest))
				return lowest = 0;
			return account.WorldBossGrades.TryGetValue(boss, out grade) ? grade : lowest;
		}

		// Seconds from now to the start of next Monday.
		static int SecondsToWeekEnd(DateTime now)
		{
			int days = ((int)DayOfWeek.Monday - (int)now.DayOfWeek + 7) % 7;
			DateTime end = now.Date.AddDays(days == 0 ? 7 : days);
			return (int)(end - now).TotalSeconds;
		}
	}
}
