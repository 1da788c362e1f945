// Stand-in for the game's server: the blood memory: a season a week in turn, its boss fought for the best time, and the season's ranking.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using BMNet;

namespace GameServer
{
	public partial class Handlers
	{
		// The blood memory season state the client reads as "running, its ranking kept" (its ExpeditionMgr.State.Rank).
		const int BloodMemorySeasonRunning = 1;
		// The item whose price in bone each try past the first adds.
		const int BloodMemoryTicket = 96015;

		// The season running now (0: none): the seasons take a week each, in turn.
		int BloodMemorySeason()
		{
			List<int> seasons = data.BloodMemorySeasons();
			return seasons.Count == 0 ? 0 : seasons[(int)(DateTime.Now.Date.Ticks / TimeSpan.TicksPerDay / 7 % seasons.Count)];
		}

		// The character's record in that season (a new one: no try yet).
		BloodMemoryRankData BloodMemoryRecord(Account account, int season)
		{
			BloodMemoryRankData record;
			if (!account.BloodMemory.TryGetValue(season, out record))
				account.BloodMemory[season] = record = new BloodMemoryRankData { character_sn = account.CharacterSn };
			record.character_name = account.CharacterName;
			record.guild_name = GuildName(account);
			record.guild_emblem = GuildEmblem(account);
			return record;
		}

		// The season's ranking: the characters who cleared it, the fastest first, each with its rank.
		List<BloodMemoryRankData> BloodMemoryRanks(int season)
		{
			List<BloodMemoryRankData> ranks = accounts.Values.Where(a => a.BloodMemory.ContainsKey(season) && a.BloodMemory[season].try_count_new_record > 0)
				.Select(a => BloodMemoryRecord(a, season)).OrderBy(r => r.clear_time).ToList();
			for (int i = 0; i < ranks.Count; i++)
				ranks[i].rank_no = i + 1;
			return ranks;
		}

		// The season's screen: the character's record and the ranking; no season (0) once that one is over.
		ResponseBase Bloodmemory(Session session, Req_Bloodmemory req)
		{
			Account account = Character(session);
			if (account == null)
				return Refuse();

			Res_Bloodmemory res = new Res_Bloodmemory();
			res.ranks = new List<BloodMemoryRankData>();
			if (req.bm_index != 0 && req.bm_index == BloodMemorySeason())
			{
				res.bm_index = req.bm_index;
				res.ranks = BloodMemoryRanks(req.bm_index);
				res.myrank = BloodMemoryRecord(account, req.bm_index);
			}
			return res;
		}

		ResponseBase BloodmemoryRankList(Session session, Req_BloodmemoryRankList req)
		{
			if (Character(session) == null)
				return Refuse();

			Res_BloodmemoryRankList res = new Res_BloodmemoryRankList();
			res.ranks = new List<BloodMemoryRankData>();
			if (req.bm_index != 0 && req.bm_index == BloodMemorySeason())
			{
				res.bm_index = req.bm_index;
				res.ranks = BloodMemoryRanks(req.bm_index);
			}
			return res;
		}

		// A try at the running season's memory (its quest, the boss to fell): the first is free, each next one costs a
		// ticket's price in bone more than the last.
		ResponseBase CreateBloodmemory(Session session, Req_CreateBloodmemory req)
		{
			Account account = Character(session);
			JsonNode quest = data.Quest(req.bm_index, 1);
			if (account == null || quest == null || req.bm_index != BloodMemorySeason())
				return Refuse();
			BloodMemoryRankData record = BloodMemoryRecord(account, req.bm_index);
			int price = record.try_count * GameData.Int(data.Item(BloodMemoryTicket), "BuyPrice");
			if (account.Bone < price)
				return Refuse();

			account.Bone -= price;
			record.try_count++;
			Play(account, quest);
			Res_CreateBloodmemory res = new Res_CreateBloodmemory();
			res.bm_index = req.bm_index;
			res.character_buff = account.Buffs;
			res.boss_data = Bosses(account, quest, SpawnerType.BossMonster);
			res.ranks = BloodMemoryRanks(req.bm_index);
			res.remain_bone = account.Bone;
			return res;
		}

		// The boss felled: the quest's gold and the drops picked up; the time is the season's record when it beats the last.
		ResponseBase SuccessBloodmemory(Session session, Req_SuccessBloodmemory req)
		{
			Account account = Character(session);
			JsonNode quest = Playing(account);
			if (quest == null)
				return Refuse();
			int season = GameData.Int(quest, "Index");
			BloodMemoryRankData record = BloodMemoryRecord(account, season);
			if (record.try_count_new_record == 0 || req.play_time_sec < record.clear_time)
			{
				record.clear_time = req.play_time_sec;
				record.try_count_new_record = record.try_count;
				record.date_new_record = Account.Clock().ToUniversalTime();
			}

			long exp;
			Res_SuccessBloodmemory res = new Res_SuccessBloodmemory();
			res.achieve_update_datas = new List<MyAchievementData>();
			res.total_remain_items = Win(account, quest, req.items_drop, out res.get_gold, out exp);
			res.rank = BloodMemoryRanks(season).FindIndex(r => r.character_sn == account.CharacterSn) + 1;
			res.remain_gold = account.Gold;
			return res;
		}

		ResponseBase FailBloodmemory(Session session, Req_FailBloodmemory req)
		{
			if (!Lose(Character(session)))
				return Refuse();

			Res_FailBloodmemory res = new Res_FailBloodmemory();
			res.achieve_update_datas = new List<MyAchievementData>();
			return res;
		}
	}
}
