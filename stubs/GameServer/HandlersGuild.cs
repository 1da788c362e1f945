// Stand-in for the game's server: guilds (create, list, search, join, info, notice, extend, attend, donate, rewards, members, grades, leave, disband) and the guild raid's screen (info, summon, members, contribution, reward, close).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using BMNet;

namespace GameServer
{
	public partial class Handlers
	{
		// The gem a guild's creation costs.
		const int GuildCreateGem = 50;
		// A donation's price per guild coin, by what is given (the donate screen's units), and the fame a coin brings.
		const int DonateGoldUnit = 1000, DonateBoneUnit = 5, DonateGemUnit = 2, FamePerCoin = 5;
		// The fame (and contribution) a day's attendance brings.
		const int AttendFame = 10;
		// Grades (Req_GuildGrade's proc_type: 0 delegate, 1 appoint, 2 demote).
		const int Master = 0, ViceMaster = 1, Member = 2;

		// The guild a character belongs to, or null.
		Guild GuildOf(Account account)
		{
			return account.GuildSn == 0 ? null : GuildBySn(account.GuildSn);
		}

		Guild GuildBySn(int guildSn)
		{
			return Guilds().FirstOrDefault(g => g.GuildSn == guildSn);
		}

		IEnumerable<Guild> Guilds()
		{
			return accounts.Values.Select(a => a.Guild).Where(g => g != null);
		}

		// The guilds' members as last put in their chat channels.
		string chatMembers;

		// Each guild's group channel of the chat service ("guild_" and its number) holds the guild's members (their
		// characters' numbers, the chat's user ids), as the game server has the service keep them: in the chat
		// service's file beside the accounts (chat.json), when they changed.
		void ChatMembers()
		{
			Dictionary<string, string[]> members = Guilds().ToDictionary(g => "guild_" + g.GuildSn, g => g.Members.Select(m => m.CharacterSn.ToString()).ToArray());
			string now = JsonSerializer.Serialize(members);
			if (now == chatMembers)
				return;
			chatMembers = now;
			string file = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(stateFile)), "chat.json");
			JsonObject channels = File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file)).AsObject() : new JsonObject();
			foreach (string url in members.Keys.Concat(channels.Select(c => c.Key).Where(k => k.StartsWith("guild_"))).Distinct().ToList())
			{
				if (channels[url] == null)
					channels[url] = new JsonObject { ["Name"] = "Guild", ["Messages"] = new JsonArray() };
				string[] sns;
				channels[url]["Members"] = new JsonArray((members.TryGetValue(url, out sns) ? sns : new string[0]).Select(sn => (JsonNode)sn).ToArray());
			}
			File.WriteAllText(file, channels.ToJsonString());
		}

		string GuildName(Account account)
		{
			Guild guild = GuildOf(account);
			return guild == null ? string.Empty : guild.Name;
		}

		int GuildEmblem(Account account)
		{
			Guild guild = GuildOf(account);
			return guild == null ? 0 : guild.Emblem;
		}

		Account MasterOf(Guild guild)
		{
			return accounts.Values.First(a => a.Guild == guild);
		}

		// Rank by fame among all guilds (1 the most).
		int RankOf(Guild guild)
		{
			return Guilds().Count(g => g.Fame > guild.Fame || (g.Fame == guild.Fame && g.GuildSn < guild.GuildSn)) + 1;
		}

		GuildListData ListData(Guild guild)
		{
			GuildListData data = new GuildListData();
			data.guild_sn = guild.GuildSn;
			data.name = guild.Name;
			data.master_name = MasterOf(guild).CharacterName;
			data.info = guild.Introduce;
			data.emblem = guild.Emblem;
			data.now_member = guild.Members.Count;
			data.max_member = guild.LimitCount;
			return data;
		}

		List<GuildMemberListData> MemberList(Guild guild)
		{
			return guild.Members.Select(m => new { m, a = CharacterBySn(m.CharacterSn) }).Where(x => x.a != null).Select(x => new GuildMemberListData
			{
				character_sn = x.a.CharacterSn, character_name = x.a.CharacterName, character_lev = data.Level(x.a.Exp),
				grade = x.a.GuildGrade, contribution = x.m.Contribution, last_update_time = x.m.LastUpdate.ToUniversalTime()
			}).ToList();
		}

		// The member record of a character in its guild, with the guild; null when it has none.
		GuildMember MemberOf(Account account, out Guild guild)
		{
			guild = account == null ? null : GuildOf(account);
			return guild == null ? null : guild.Members.Find(m => m.CharacterSn == account.CharacterSn);
		}

		static ResponseBase GuildRefusal(SERVER_ERROR error)
		{
			return new ResponseBase { error_code = (int)error };
		}

		ResponseBase GuildInfo(Session session, Req_GuildInfo req)
		{
			Account account = Character(session);
			Guild guild;
			GuildMember member = MemberOf(account, out guild);
			if (member == null)
				return Refuse();

			DateTime now = Account.Clock();
			Res_GuildInfo res = new Res_GuildInfo();
			res.guild_name = guild.Name;
			res.master_name = MasterOf(guild).CharacterName;
			res.guild_lev = guild.Level;
			res.member_count = guild.Members.Count;
			res.limit_count = guild.LimitCount;
			res.notice = guild.Notice;
			res.introduce = guild.Introduce;
			res.coin = guild.Coin;
			res.rank_no = RankOf(guild);
			res.fame = guild.Fame;
			res.grade = account.GuildGrade;
			res.attend_time = member.LastAttend.Date == now.Date ? (int)(now.Date.AddDays(1) - now).TotalSeconds : 0;
			res.reward_level = member.RewardLevel;
			res.post = guild.Posts.Select(p => new GuildPostData { post_sn = p.PostSn, post_type = p.PostType, reward_type = p.RewardType, reward_count = p.RewardCount }).ToList();
			return res;
		}

		ResponseBase GuildList(Session session, Req_GuildList req)
		{
			if (Character(session) == null)
				return Refuse();
			return new Res_GuildList { guild_list = Guilds().OrderBy(g => g.GuildSn).Select(ListData).ToList() };
		}

		// The guilds whose name holds the word.
		ResponseBase GuildSearch(Session session, Req_GuildSearch req)
		{
			if (Character(session) == null || string.IsNullOrEmpty(req.search_name))
				return Refuse();
			return new Res_GuildSearch { guild_list = Guilds().Where(g => g.Name.Contains(req.search_name, StringComparison.OrdinalIgnoreCase))
				.OrderBy(g => g.GuildSn).Select(ListData).ToList() };
		}

		ResponseBase OtherGuildMemberList(Session session, Req_OtherGuildMemberList req)
		{
			Guild guild = GuildBySn(req.guild_sn);
			if (Character(session) == null || guild == null)
				return Refuse();
			return new Res_OtherGuildMemberList { member = MemberList(guild) };
		}

		ResponseBase GuildMemberList(Session session, Req_GuildMemberList req)
		{
			Guild guild;
			if (MemberOf(Character(session), out guild) == null)
				return Refuse();
			return new Res_GuildMemberList { member = MemberList(guild) };
		}

		// Pays the gem and makes the character the master of a new guild; a name in use or a second guild is refused.
		ResponseBase GuildCreate(Session session, Req_GuildCreate req)
		{
			Account account = Character(session);
			if (account == null || string.IsNullOrEmpty(req.guild_name))
				return Refuse();
			if (account.GuildSn != 0)
				return GuildRefusal(SERVER_ERROR.GUILD_ALREADY_MEMBER);
			if (Guilds().Any(g => g.Name == req.guild_name))
				return GuildRefusal(SERVER_ERROR.GUILD_NAME_USED);
			if (account.Gem < GuildCreateGem)
				return GuildRefusal(SERVER_ERROR.NOT_ENOUGH_GEM);

			account.Gem -= GuildCreateGem;
			DateTime now = Account.Clock();
			Guild guild = new Guild
			{
				GuildSn = Guilds().Select(g => g.GuildSn).DefaultIfEmpty(0).Max() + 1,
				Name = req.guild_name, Introduce = req.guild_info ?? string.Empty, Emblem = req.emblem, LimitCount = data.FirstMemberLimit()
			};
			guild.Members.Add(new GuildMember { CharacterSn = account.CharacterSn, LastUpdate = now });
			account.Guild = guild;
			account.GuildSn = guild.GuildSn;
			account.GuildGrade = Master;
			foreach (Guild other in Guilds())
				other.Joins.RemoveAll(j => j.CharacterSn == account.CharacterSn);
			return new Res_GuildCreate { remain_gem = account.Gem };
		}

		// Asks to join: a member of a guild, a guild that is full or takes no requests, or a second ask is refused.
		ResponseBase GuildJoin(Session session, Req_GuildJoin req)
		{
			Account account = Character(session);
			Guild guild = GuildBySn(req.guild_sn);
			if (account == null || guild == null)
				return Refuse();
			if (guild.Joins.Any(j => j.CharacterSn == account.CharacterSn))
				return GuildRefusal(SERVER_ERROR.GUILD_JOIN_ASKED);
			if (account.GuildSn != 0)
				return GuildRefusal(SERVER_ERROR.GUILD_JOINED);
			if (guild.Members.Count >= guild.LimitCount)
				return GuildRefusal(SERVER_ERROR.GUILD_FULL);
			if (!guild.JoinOpen)
				return GuildRefusal(SERVER_ERROR.GUILD_NO_AUTHORITY);

			guild.Joins.Add(new GuildJoin { CharacterSn = account.CharacterSn, Date = Account.Clock() });
			return new Res_GuildJoin();
		}

		// The guild a master or vice master (the grades that run it) runs; else the refusal (a member's: no authority).
		ResponseBase Running(Session session, out Guild guild)
		{
			Account account = Character(session);
			if (MemberOf(account, out guild) == null)
				return Refuse();
			return account.GuildGrade <= ViceMaster ? null : GuildRefusal(SERVER_ERROR.GUILD_NO_AUTHORITY);
		}

		ResponseBase GuildJoinList(Session session, Req_GuildJoinList req)
		{
			Guild guild;
			ResponseBase refusal = Running(session, out guild);
			if (refusal != null)
				return refusal;
			return new Res_GuildJoinList
			{
				invate_able = guild.JoinOpen,
				character_list = guild.Joins.Select(j => new { j, a = CharacterBySn(j.CharacterSn) }).Where(x => x.a != null).Select(x => new GuildJoinListData
				{
					character_sn = x.a.CharacterSn, character_name = x.a.CharacterName, character_lev = data.Level(x.a.Exp), reg_date = x.j.Date.ToUniversalTime()
				}).ToList()
			};
		}

		ResponseBase GuildJoinStauts(Session session, Req_GuildJoinStauts req)
		{
			Guild guild;
			ResponseBase refusal = Running(session, out guild);
			if (refusal != null)
				return refusal;
			guild.JoinOpen = req.status;
			return new Res_GuildJoinStauts();
		}

		// Accepts (proc_type 0) or rejects (1) a join request: an accepted character joins as a member, unless the
		// guild is full or it joined another guild meanwhile.
		ResponseBase GuildPermission(Session session, Req_GuildPermission req)
		{
			Guild guild;
			ResponseBase refusal = Running(session, out guild);
			if (refusal != null)
				return refusal;
			GuildJoin join = guild.Joins.Find(j => j.CharacterSn == req.target_character_sn);
			Account target = CharacterBySn(req.target_character_sn);
			if (join == null || target == null)
				return Refuse();
			guild.Joins.Remove(join);
			if (req.proc_type != 0)
				return new Res_GuildPermission();
			if (target.GuildSn != 0)
				return GuildRefusal(SERVER_ERROR.GUILD_JOINED);
			if (guild.Members.Count >= guild.LimitCount)
				return GuildRefusal(SERVER_ERROR.GUILD_FULL);

			guild.Members.Add(new GuildMember { CharacterSn = target.CharacterSn, LastUpdate = Account.Clock() });
			target.GuildSn = guild.GuildSn;
			target.GuildGrade = Member;
			foreach (Guild other in Guilds())
				other.Joins.RemoveAll(j => j.CharacterSn == target.CharacterSn);
			return new Res_GuildPermission();
		}

		// The notice (proc_type 0) or the introduction (1), by a master or vice master.
		ResponseBase GuildNotice(Session session, Req_GuildNotice req)
		{
			Guild guild;
			ResponseBase refusal = Running(session, out guild);
			if (refusal != null)
				return refusal;
			if (req.proc_type == 0)
				guild.Notice = req.text_value ?? string.Empty;
			else
				guild.Introduce = req.text_value ?? string.Empty;
			return new Res_GuildNotice();
		}

		// Raises the member limit to the next step, paying the current step's guild coin.
		ResponseBase GuildExtendMember(Session session, Req_GuildExtendMember req)
		{
			Guild guild;
			ResponseBase refusal = Running(session, out guild);
			if (refusal != null)
				return refusal;
			JsonNode step = data.MemberLimit(guild.LimitCount), next = data.NextMemberLimit(guild.LimitCount);
			if (step == null || next == null || guild.Coin < GameData.Int(step, "GuildCoin"))
				return Refuse();

			guild.Coin -= GameData.Int(step, "GuildCoin");
			guild.LimitCount = GameData.Int(next, "MemberLimit");
			return new Res_GuildExtendMember();
		}

		// Once a day: the member's contribution and the guild's fame go up.
		ResponseBase GuildAttend(Session session, Req_GuildAttend req)
		{
			Guild guild;
			GuildMember member = MemberOf(Character(session), out guild);
			if (member == null)
				return Refuse();
			DateTime now = Account.Clock();
			if (member.LastAttend.Date == now.Date)
				return GuildRefusal(SERVER_ERROR.GUILD_ATTENDED);

			member.LastAttend = member.LastUpdate = now;
			member.Contribution += AttendFame;
			guild.Fame += AttendFame;
			return new Res_GuildAttend { contribution = AttendFame };
		}

		// Gives guild coins for gold, bone or gem (TradeType), up to the guild level's coin limit; each coin brings fame.
		ResponseBase GuildCoinGive(Session session, Req_GuildCoinGive req)
		{
			Account account = Character(session);
			Guild guild;
			GuildMember member = MemberOf(account, out guild);
			if (member == null || req.give_coin <= 0)
				return Refuse();
			if (guild.Coin + req.give_coin > GameData.Int(data.GuildLevel(guild.Level), "LimitGuildCoin"))
				return GuildRefusal(SERVER_ERROR.GUILD_COIN_LIMIT);

			switch ((TradeType)req.trade_type)
			{
			case TradeType.Gold:
				if (account.Gold < req.give_coin * DonateGoldUnit)
					return GuildRefusal(SERVER_ERROR.NO_MATERIAL);
				account.Gold -= req.give_coin * DonateGoldUnit;
				break;
			case TradeType.Bone:
				if (account.Bone < req.give_coin * DonateBoneUnit)
					return GuildRefusal(SERVER_ERROR.NO_MATERIAL);
				account.Bone -= req.give_coin * DonateBoneUnit;
				break;
			case TradeType.Gem:
				if (account.Gem < req.give_coin * DonateGemUnit)
					return GuildRefusal(SERVER_ERROR.NOT_ENOUGH_GEM);
				account.Gem -= req.give_coin * DonateGemUnit;
				break;
			default:
				return Refuse();
			}
			guild.Coin += req.give_coin;
			guild.Fame += req.give_coin * FamePerCoin;
			member.Contribution += req.give_coin * FamePerCoin;
			member.LastUpdate = Account.Clock();
			return new Res_GuildCoinGive { remain_gem = account.Gem, remain_bone = account.Bone, remain_gold = account.Gold };
		}

		// The member's next level reward, once the character has that level: the level row's support item, and the
		// row's guild coin and fame for the guild.
		ResponseBase GuildLevelReward(Session session, Req_GuildLevelReward req)
		{
			Account account = Character(session);
			Guild guild;
			GuildMember member = MemberOf(account, out guild);
			JsonNode row = member == null ? null : data.Player(member.RewardLevel);
			if (row == null || member.RewardLevel > data.Level(account.Exp))
				return Refuse();

			int item = GameData.Int(row, "GuildMember_LevelupExpSupport") + GameData.Int(row, "GuildMember_LevelupGoldSupport");
			List<InventoryData> items = new List<InventoryData>();
			if (item != 0)
				items.Add(account.AddItem(item, (int)GameData.Type(data.Item(item)), 1));
			guild.Coin += GameData.Int(row, "GuildMember_LevelupGuildCoin");
			guild.Fame += GameData.Int(row, "GuildMember_LevelupContribution");
			member.RewardLevel++;
			return new Res_GuildLevelReward { item_list = items };
		}

		// Every guild by fame, and the seconds left in the season (it ends with the week).
		ResponseBase GuildRankList(Session session, Req_GuildRankList req)
		{
			if (Character(session) == null)
				return Refuse();
			DateTime now = Account.Clock();
			int days = ((int)DayOfWeek.Monday - (int)now.DayOfWeek + 7) % 7;
			DateTime end = now.Date.AddDays(days == 0 ? 7 : days);
			return new Res_GuildRankList
			{
				list = Guilds().Select(g => new GuildRankListData
				{
					rank_no = RankOf(g), emblem = g.Emblem, guild_name = g.Name, master_name = MasterOf(g).CharacterName,
					guild_fame = g.Fame, guild_lev = g.Level, member_count = g.Members.Count
				}).ToList(),
				remain_sec = (int)(end - now).TotalSeconds
			};
		}

		// The members with the gem each takes for the guild's rank (its rank row's gem).
		ResponseBase GuildRankRewardList(Session session, Req_GuildRankRewardList req)
		{
			Guild guild;
			if (MemberOf(Character(session), out guild) == null)
				return Refuse();
			int gem = GameData.Int(data.GuildRank(RankOf(guild)), "RewardGem");
			return new Res_GuildRankRewardList
			{
				list = guild.Members.Select(m => new { m, a = CharacterBySn(m.CharacterSn) }).Where(x => x.a != null).Select(x => new GuildRewardListData
				{
					character_sn = x.a.CharacterSn, character_name = x.a.CharacterName, character_lev = data.Level(x.a.Exp),
					contribution = x.m.Contribution, reward_gem = gem, is_get_reward = x.m.RankRewardTaken ? 1 : 0
				}).ToList()
			};
		}

		ResponseBase GuildRankGetReward(Session session, Req_GuildRankGetReward req)
		{
			Account account = Character(session);
			Guild guild;
			GuildMember member = MemberOf(account, out guild);
			if (member == null || member.RankRewardTaken)
				return Refuse();
			member.RankRewardTaken = true;
			account.Gem += GameData.Int(data.GuildRank(RankOf(guild)), "RewardGem");
			return new Res_GuildRankGetReward { remain_gem = account.Gem };
		}

		// Takes a settlement post: fame and coin go to the guild, gem to the member.
		ResponseBase GuildPostGet(Session session, Req_GuildPostGet req)
		{
			Account account = Character(session);
			Guild guild;
			GuildPost post = MemberOf(account, out guild) == null ? null : guild.Posts.Find(p => p.PostSn == req.post_sn);
			if (post == null)
				return Refuse();
			guild.Posts.Remove(post);
			switch (post.RewardType)
			{
			case 1: guild.Fame += post.RewardCount; break;
			case 2: guild.Coin += post.RewardCount; break;
			case 3: account.Gem += post.RewardCount; break;
			}
			return new Res_GuildPostGet();
		}

		// Delegates the master's seat (proc_type 0), appoints (1) or demotes (2) a vice master: the master's own acts.
		ResponseBase GuildGrade(Session session, Req_GuildGrade req)
		{
			Account account = Character(session);
			Guild guild;
			Account target = CharacterBySn(req.target_character_sn);
			if (MemberOf(account, out guild) == null || target == null || target == account || target.GuildSn != guild.GuildSn)
				return Refuse();
			if (account.GuildGrade != Master)
				return GuildRefusal(SERVER_ERROR.GUILD_NO_AUTHORITY);

			switch (req.proc_type)
			{
			case 0:
				target.GuildGrade = Master;
				target.Guild = guild;
				account.GuildGrade = Member;
				account.Guild = null;
				break;
			case 1:
				target.GuildGrade = ViceMaster;
				break;
			case 2:
				target.GuildGrade = Member;
				break;
			default:
				return Refuse();
			}
			return new Res_GuildGrade();
		}

		// Leaves the guild (proc_type 0; not the master, who disbands) or expels a lower grade (1).
		ResponseBase GuildQuit(Session session, Req_GuildQuit req)
		{
			Account account = Character(session);
			Guild guild;
			if (MemberOf(account, out guild) == null)
				return Refuse();
			Account leaving = req.proc_type == 0 ? account : CharacterBySn(req.target_character_sn);
			if (leaving == null || leaving.GuildSn != guild.GuildSn || (req.proc_type == 0 && account.GuildGrade == Master))
				return Refuse();
			if (req.proc_type != 0 && (account.GuildGrade > ViceMaster || account.GuildGrade >= leaving.GuildGrade))
				return GuildRefusal(SERVER_ERROR.GUILD_NO_AUTHORITY);

			guild.Members.RemoveAll(m => m.CharacterSn == leaving.CharacterSn);
			leaving.GuildSn = 0;
			leaving.GuildGrade = 0;
			return new Res_GuildQuit();
		}

		// The master disbands a guild that has no other member.
		ResponseBase GuildDelete(Session session, Req_GuildDelete req)
		{
			Account account = Character(session);
			Guild guild;
			if (MemberOf(account, out guild) == null)
				return Refuse();
			if (account.GuildGrade != Master || guild.Members.Count > 1)
				return GuildRefusal(SERVER_ERROR.GUILD_NO_AUTHORITY);

			account.Guild = null;
			account.GuildSn = 0;
			account.GuildGrade = 0;
			return new Res_GuildDelete();
		}
	
		// The raid's state (GuildRaidType: 0 none, 1 on, 2 beaten, 3 time over) and its row.
		int RaidState(GuildRaid raid, out JsonNode row)
		{
			row = raid == null ? null : data.GuildRaid(raid.BossIndex, raid.Difficulty);
			if (row == null)
				return 0;
			if (raid.Damage >= (long)row["TotalHealthPoint"])
				return 2;
			return Account.Clock() < raid.Summoned.AddSeconds(GameData.Int(row, "BattleEndTimer")) ? 1 : 3;
		}

		// The members by raid points (attack and help), most first.
		static List<GuildMember> RaidRanking(Guild guild)
		{
			return guild.Members.OrderByDescending(m => m.RaidAttack + m.RaidHelp).ToList();
		}

		ResponseBase GuildRaidInfo(Session session, Req_GuildRaidInfo req)
		{
			Guild guild;
			GuildMember member = MemberOf(Character(session), out guild);
			if (member == null)
				return Refuse();
			JsonNode row;
			int state = RaidState(guild.Raid, out row);
			Res_GuildRaidInfo res = new Res_GuildRaidInfo();
			res.raid_type = (byte)state;
			res.boss_spawn = new List<GuildBossSpwanData>();
			if (state != 0)
			{
				res.raid_boss_index = guild.Raid.BossIndex;
				res.remain_play_sec = Math.Max(0, (int)(guild.Raid.Summoned.AddSeconds(GameData.Int(row, "BattleEndTimer")) - Account.Clock()).TotalSeconds);
				res.minus_boss_hp = (int)guild.Raid.Damage;
				res.play_count = member.RaidPlays;
				res.attack_point = member.RaidAttack;
				res.help_point = member.RaidHelp;
				res.my_rank = RaidRanking(guild).IndexOf(member) + 1;
				res.getrewad = member.RaidRewardTaken;
			}
			return res;
		}

		// The master or vice master summons a boss while none is up, paying its summon price in guild coins.
		ResponseBase GuildRaidBossSpwan(Session session, Req_GuildRaidBossSpwan req)
		{
			Guild guild;
			ResponseBase refusal = Running(session, out guild);
			if (refusal != null)
				return refusal;
			JsonNode row = data.GuildRaid(req.boss_index, req.boss_level);
			if (row == null || guild.Raid != null || guild.Coin < GameData.Int(row, "SummonPrice"))
				return Refuse();

			guild.Coin -= GameData.Int(row, "SummonPrice");
			guild.Raid = new GuildRaid { BossIndex = req.boss_index, Difficulty = req.boss_level, Summoned = Account.Clock() };
			return new Res_GuildRaidBossSpwan { remain_guild_coin = guild.Coin };
		}

		// The members one can take into the raid (how often each was summoned, who is online).
		ResponseBase GuildRaidMemberList(Session session, Req_GuildRaidMemberList req)
		{
			Guild guild;
			if (MemberOf(Character(session), out guild) == null)
				return Refuse();
			return new Res_GuildRaidMemberList
			{
				mem_list = guild.Members.Select(m => new { m, a = CharacterBySn(m.CharacterSn) }).Where(x => x.a != null).Select(x => new GuildBossMemberListData
				{
					character_sn = x.a.CharacterSn, character_name = x.a.CharacterName, character_level = data.Level(x.a.Exp),
					islogin = online.Contains(x.a.DeviceKey), spwan_count = x.m.RaidSummoned
				}).ToList()
			};
		}

		ResponseBase GuildRaidMemberContribution(Session session, Req_GuildRaidMemberContribution req)
		{
			Guild guild;
			if (MemberOf(Character(session), out guild) == null)
				return Refuse();
			return new Res_GuildRaidMemberContribution
			{
				mem_list = RaidRanking(guild).Select(m => new { m, a = CharacterBySn(m.CharacterSn) }).Where(x => x.a != null).Select(x => new GuildBossMemberContributionData
				{
					character_sn = x.a.CharacterSn, character_name = x.a.CharacterName, character_level = data.Level(x.a.Exp),
					grade = x.a.GuildGrade, attack_point = x.m.RaidAttack, help_point = x.m.RaidHelp
				}).ToList()
			};
		}

		// A beaten boss's reward, once, for a member whose points reach a reward group: the group's item for the
		// member and its fame for the guild.
		ResponseBase GuildRaidReward(Session session, Req_GuildRaidReward req)
		{
			Account account = Character(session);
			Guild guild;
			GuildMember member = MemberOf(account, out guild);
			JsonNode row;
			if (member == null || member.RaidRewardTaken || RaidState(guild.Raid, out row) != 2)
				return Refuse();
			JsonNode reward = data.GuildRaidReward(GameData.Int(row, "RewardIndex"));
			int points = member.RaidAttack + member.RaidHelp;
			int group = Enumerable.Range(1, 5).FirstOrDefault(g => points >= GameData.Int(reward, "RewardCondition_Group" + g));
			if (group == 0)
				return Refuse();

			int item = GameData.Int(reward, "RewardItemIndex_Group" + group);
			member.RaidRewardTaken = true;
			guild.Fame += GameData.Int(reward, "RewardGuildFame_Group" + group);
			return new Res_GuildRaidReward { reward_item = account.AddItem(item, (int)GameData.Type(data.Item(item)), GameData.Int(reward, "RewardItemAmount_Group" + group)) };
		}

		// Closes a raid that is over (beaten or out of time): the next boss can be summoned and the points start again.
		ResponseBase GuildRaidBossEnd(Session session, Req_GuildRaidBossEnd req)
		{
			Guild guild;
			JsonNode row;
			if (MemberOf(Character(session), out guild) == null || RaidState(guild.Raid, out row) < 2)
				return Refuse();
			guild.Raid = null;
			foreach (GuildMember member in guild.Members)
			{
				member.RaidAttack = member.RaidHelp = member.RaidPlays = member.RaidSummoned = 0;
				member.RaidRewardTaken = false;
			}
			return new Res_GuildRaidBossEnd();
		}
	}
}
