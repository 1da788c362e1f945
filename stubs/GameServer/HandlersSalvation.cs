// Stand-in for the game's server: the salvation (corrupt hunt): a fight against a copy of another player, paid in bone, and the leagues' rankings.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using BMNet;

namespace GameServer
{
	public partial class Handlers
	{
		// The corrupt players a hunt may be made against: the other characters, at most the list's three slots.
		List<SalvationData> SalvationTargets(Account account)
		{
			return accounts.Values.Where(a => a.CharacterSn != 0 && a != account).Take(3).Select(other => new SalvationData
			{
				character_sn = other.CharacterSn,
				character_name = other.CharacterName,
				head_item_index = HeadItem(other),
				win_point = SalvationWinPoint,
				isplay = account.Hunted.ContainsKey(other.CharacterSn),
				iswin = account.Hunted.ContainsKey(other.CharacterSn) && account.Hunted[other.CharacterSn],
			}).ToList();
		}

		// The head item a copy of that player wears (the lists show its picture).
		int HeadItem(Account other)
		{
			return Copy(other).wear_item.Select(i => i.item_index).FirstOrDefault(i => GameData.Type(data.Item(i)) == ItemType.HEAD);
		}

		// The points a won hunt gives.
		const int SalvationWinPoint = 1;

		// A hunt of a listed corrupt player not hunted yet, in a salvation quest: the bone asked is paid, and the target's
		// copy stands in the level.
		ResponseBase CreateSalvation(Session session, Req_CreateSalvation req)
		{
			Account account = Character(session);
			JsonNode quest = data.Quest(req.quest_index, req.quest_level);
			Account target = CharacterBySn(req.target_character_sn);
			if (account == null || quest == null || (string)quest["QuestType"] != "Salvations" || target == null || target == account
				|| account.Hunted.ContainsKey(target.CharacterSn) || req.use_bone <= 0 || account.Bone < req.use_bone)
				return Refuse();

			account.Bone -= req.use_bone;
			Play(account, quest);
			account.Hunting = target.CharacterSn;
			Res_CreateSalvation res = new Res_CreateSalvation();
			res.character_buff = account.Buffs;
			res.corrupt_data = new SpawnComradeData { uid = "C1", spawner_type = SpawnerType.Corrupt, comrade_data = Copy(target) };
			res.remain_bone = account.Bone;
			return res;
		}

		// The copy felled: the quest's exp and the win's point; the target is hunted.
		ResponseBase SuccessSalvation(Session session, Req_SuccessSalvation req)
		{
			Account account = Character(session);
			JsonNode quest = Playing(account);
			Account target = account == null ? null : CharacterBySn(account.Hunting);
			if (quest == null || target == null)
				return Refuse();

			int gold;
			long exp;
			Win(account, quest, new List<ItemData>(), out gold, out exp);
			account.Hunted[target.CharacterSn] = true;
			account.SalvationPoint += SalvationWinPoint;
			account.Hunting = 0;
			Res_SuccessSalvation res = new Res_SuccessSalvation();
			res.achieve_update_datas = new List<MyAchievementData>();
			res.character_name = target.CharacterName;
			res.item_index = HeadItem(target);
			res.get_exp = exp;
			res.reward_exp = exp;
			res.get_fame = SalvationWinPoint;
			res.reward_fame = account.SalvationPoint;
			res.remain_exp = account.Exp;
			res.my_rank = SalvationRank(account);
			res.salvation_data = SalvationTargets(account);
			return res;
		}

		// The hunt lost: the target is hunted, unwon. Sent with no hunt being played (the client's way out of a refused
		// retry), the game has already ended, which takes the client back to the camp.
		ResponseBase FailSalvation(Session session, Req_FailSalvation req)
		{
			Account account = Character(session);
			Account target = account == null ? null : CharacterBySn(account.Hunting);
			if (account != null && target == null)
				return new ResponseBase { error_code = (int)SERVER_ERROR.GAME_ALREADY_END };
			if (target == null || !Lose(account))
				return Refuse();

			account.Hunted[target.CharacterSn] = false;
			account.Hunting = 0;
			Res_FailSalvation res = new Res_FailSalvation();
			res.achieve_update_datas = new List<MyAchievementData>();
			res.character_name = target.CharacterName;
			res.item_index = HeadItem(target);
			res.my_rank = SalvationRank(account);
			res.salvation_data = SalvationTargets(account);
			return res;
		}

		// The character's row of its league's ranking, or null before its first hunt.
		SalvationRankData OwnSalvationRank(Account account)
		{
			return SalvationRanks(account.SalvationLeague).FirstOrDefault(r => r.character_sn == account.CharacterSn);
		}

		// The character's rank in its league (0 before its first hunt), which prices its next hunt.
		int SalvationRank(Account account)
		{
			SalvationRankData own = OwnSalvationRank(account);
			return own == null ? 0 : own.rank;
		}

		// A league's ranking: its characters who hunted, by the salvation points won, each with its hunts won and lost.
		List<SalvationRankData> SalvationRanks(int league)
		{
			return accounts.Values.Where(a => a.CharacterSn != 0 && a.SalvationLeague == league && a.Hunted.Count > 0).OrderByDescending(a => a.SalvationPoint)
				.Select((a, i) => new SalvationRankData
				{
					rank = i + 1,
					character_sn = a.CharacterSn,
					character_name = a.CharacterName,
					guild_name = GuildName(a),
					guild_emblem = GuildEmblem(a),
					total_point = a.SalvationPoint,
					win_count = a.Hunted.Values.Count(won => won),
					lose_count = a.Hunted.Values.Count(won => !won),
				}).ToList();
		}

		ResponseBase SalvationRankList(Session session, Req_SalvationRankList req)
		{
			if (Character(session) == null)
				return Refuse();

			Res_SalvationRankList res = new Res_SalvationRankList();
			res.rank_list = SalvationRanks(req.league_type);
			return res;
		}
	}
}
