// Stand-in for the game's server: the other game modes created, won and lost (dungeon, time crack, world boss, despair).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using BMNet;

namespace GameServer
{
	public partial class Handlers
	{
		// The dungeon's key item, spent to open a dungeon instead of gem.
		const int DungeonKey = 97400;

		// The monsters of a quest row as its level holds them: one monster spawner per monster, "M1", "M2", ...; the n-th
		// monster carries the n-th drop item, which the account keeps as the drops to be picked up.
		List<SpawnMonsterData> Monsters(Account account, JsonNode quest)
		{
			List<SpawnMonsterData> list = new List<SpawnMonsterData>();
			List<int> monsters = GameData.Ints(quest, "Monsters");
			List<int> drops = GameData.Ints(quest, "DropItems");
			for (int i = 0; i < monsters.Count; i++)
			{
				SpawnMonsterData monster = new SpawnMonsterData();
				monster.uid = "M" + (i + 1);
				monster.spawner_type = SpawnerType.Monster;
				monster.index = monsters[i];
				monster.drop_items = new List<ItemData>();
				if (i < drops.Count && drops[i] != 0)
				{
					ItemData drop = new ItemData { item_index = drops[i], item_count = 1 };
					monster.drop_items.Add(drop);
					account.PlayingDrops.Add(drop);
				}
				list.Add(monster);
			}
			return list;
		}

		// The drops picked up that the mode's monsters carried go to the inventory; what was got comes back.
		List<InventoryData> PickedDrops(Account account, List<ItemData> picked)
		{
			List<InventoryData> got = new List<InventoryData>();
			foreach (ItemData one in picked ?? new List<ItemData>())
			{
				ItemData drop = account.PlayingDrops.Find(d => d.item_index == one.item_index);
				if (drop == null)
					continue;
				account.PlayingDrops.Remove(drop);
				InventoryData item = Grant(account, RewardType.ITEM, drop.item_index, drop.item_count);
				if (item != null)
					got.Add(item);
			}
			return got;
		}

		// Spends one of an item the account holds; false when it holds none.
		static bool SpendItem(Account account, int index)
		{
			InventoryData item = account.Inventory.FirstOrDefault(i => i.item_index == index && i.item_count > 0);
			if (item == null)
				return false;
			if (--item.item_count == 0)
				account.Inventory.Remove(item);
			return true;
		}

		// A dungeon opened for its gem (DUNGEON_CHARGE) or a dungeon key: its stages (quests of the dungeon's grade), each
		// with its monsters.
		ResponseBase CreateDungeon(Session session, Req_CreateDungeon req)
		{
			Account account = Character(session);
			JsonNode dungeon = data.Dungeon(req.dungeon_index);
			if (account == null || dungeon == null)
				return Refuse();
			List<JsonNode> stages = GameData.Ints(dungeon, "QuestIndex").Select(q => data.Quest(q, req.dungeon_lev)).ToList();
			if (stages.Count == 0 || stages.Contains(null))
				return Refuse();

			int gem = GameData.Int(dungeon, "OpenGem");
			if (req.buy_type == TradeType.DUNGEON_CHARGE)
			{
				if (account.Gem < gem)
					return Refuse();
				account.Gem -= gem;
			}
			else if (!SpendItem(account, DungeonKey))
				return Refuse();

			account.PlayingDungeon = req.dungeon_index;
			account.PlayingDungeonLevel = req.dungeon_lev;
			account.PlayingStages = GameData.Ints(dungeon, "QuestIndex");
			account.PlayingDrops = new List<ItemData>();
			account.PlayingRevivals = 0;

			Res_CreateDungeon res = new Res_CreateDungeon();
			res.character_buff = account.Buffs;
			res.dungeonData = new List<DungeonInfoData>();
			foreach (JsonNode stage in stages)
			{
				DungeonInfoData info = new DungeonInfoData();
				info.item_data = new List<SpawnItemBoxData>();
				info.object_data = new List<SpawnObjectData>();
				info.boss_data = new List<SpawnBossData>();
				info.monster_data = Monsters(account, stage);
				res.dungeonData.Add(info);
			}
			res.remain_gem = account.Gem;
			res.item_data = new ItemData { item_index = DungeonKey, item_count = account.Inventory.Where(i => i.item_index == DungeonKey).Sum(i => i.item_count) };
			return res;
		}

		// The dungeon cleared: its stages' gold and exp, and the drops picked up.
		ResponseBase SuccessDungeon(Session session, Req_SuccessDungeon req)
		{
			Account account = Character(session);
			if (account == null || account.PlayingDungeon == 0 || account.PlayingDungeon != req.dungeon_index)
				return Refuse();

			Res_SuccessDungeon res = new Res_SuccessDungeon();
			res.achieve_update_datas = new List<MyAchievementData>();
			res.get_items_drop = PickedDrops(account, req.items_drop);
			foreach (int stage in account.PlayingStages)
			{
				JsonNode quest = data.Quest(stage, account.PlayingDungeonLevel);
				res.get_gold += Paid(account, quest, "Gold");
				res.get_exp += Paid(account, quest, "EXP");
			}
			account.Gold += res.get_gold;
			account.Exp += res.get_exp;
			res.clear_rank = req.isdamage ? (int)ClearRankType.A : (int)ClearRankType.S;
			account.PlayingDungeon = 0;

			res.remain_gold = account.Gold;
			res.remain_exp = account.Exp;
			res.remain_bone = account.Bone;
			return res;
		}

		// A revival in the dungeon being played, paid in gem: three times the gem item's price for each death so far.
		ResponseBase DungeonUseConsumable(Session session, Req_DungeonUseConsumable req)
		{
			Account account = Character(session);
			if (account == null || account.PlayingDungeon == 0 || req.trade_type != (int)TradeType.GEM || !PayRevival(account, 3))
				return Refuse();

			Res_DungeonUseConsumable res = new Res_DungeonUseConsumable();
			res.remain_gem = account.Gem;
			res.remain_count = 0;
			return res;
		}

		// Pays a revival in gem: that many times the gem item's price for each death so far; false when short.
		bool PayRevival(Account account, int times)
		{
			int gem = GameData.Int(data.Item(GemItem), "BuyPrice") * (account.PlayingRevivals + 1) * times;
			if (account.Gem < gem)
				return false;
			account.Gem -= gem;
			account.PlayingRevivals++;
			return true;
		}

		ResponseBase FailDungeon(Session session, Req_FailDungeon req)
		{
			Account account = Character(session);
			if (account == null || account.PlayingDungeon == 0)
				return Refuse();
			account.PlayingDungeon = 0;
			account.PlayingDrops.Clear();

			Res_FailDungeon res = new Res_FailDungeon();
			res.achieve_update_datas = new List<MyAchievementData>();
			return res;
		}

		// The boss of a quest row (its Boss monster, "B1"), of the spawner type the mode's level matches; it carries the drop
		// items its monsters don't.
		List<SpawnBossData> Bosses(Account account, JsonNode quest, SpawnerType type)
		{
			List<SpawnBossData> list = new List<SpawnBossData>();
			int boss = GameData.Int(quest, "Boss");
			if (boss == 0)
				return list;
			SpawnBossData data = new SpawnBossData { uid = "B1", spawner_type = type, index = boss, drop_items = new List<ItemData>() };
			foreach (int index in GameData.Ints(quest, "DropItems").Skip(GameData.Ints(quest, "Monsters").Count))
			{
				ItemData drop = new ItemData { item_index = index, item_count = 1 };
				data.drop_items.Add(drop);
				account.PlayingDrops.Add(drop);
			}
			list.Add(data);
			return list;
		}

		// Starts playing a mode's quest: the quest the account plays, its drops to be picked up, its revival potions.
		void Play(Account account, JsonNode quest)
		{
			account.PlayingQuest = GameData.Int(quest, "Index");
			account.PlayingQuestLevel = GameData.Int(quest, "QuestLevel");
			account.PlayingDrops = new List<ItemData>();
			account.PlayingRevivePotions = GameData.Int(quest, "RevivePotion");
			account.PlayingRevivals = 0;
		}

		// The mode's quest being played, or null.
		JsonNode Playing(Account account)
		{
			return account == null || account.PlayingQuest == 0 ? null : data.Quest(account.PlayingQuest, account.PlayingQuestLevel);
		}

		// The mode's quest won: its gold and exp go to the account (cut as its guide shows them, where it has one) and the
		// drops picked up to the inventory (those got come back); the quest ends.
		List<InventoryData> Win(Account account, JsonNode quest, List<ItemData> picked, out int gold, out long exp, bool guided = false)
		{
			List<InventoryData> got = PickedDrops(account, picked);
			gold = guided ? Paid(account, quest, "Gold") : GameData.Int(quest, "Gold");
			exp = guided ? Paid(account, quest, "EXP") : GameData.Int(quest, "EXP");
			account.Gold += gold;
			account.Exp += exp;
			account.PlayingQuest = 0;
			return got;
		}

		// A quest's Gold or EXP as its guide shows it to the character: 10% less for each level more than 5 above the quest's
		// RecommendLevel, at most 90% less.
		int Paid(Account account, JsonNode quest, string field)
		{
			int over = data.Level(account.Exp) - GameData.Int(quest, "RecommendLevel") - 5;
			float revise = over <= 0 ? 0f : -Math.Min(over * 0.1f, 0.9f);
			float value = GameData.Int(quest, field);
			return (int)Math.Floor(value + value * revise);
		}

		// The items got, as the success answers list them.
		static List<ItemData> Got(List<InventoryData> items)
		{
			return items.Select(i => new ItemData { inven_sn = i.inven_sn, item_index = i.item_index, item_count = i.get_item_count }).ToList();
		}

		// The mode's quest lost: it ends, its drops are gone; false when none is being played.
		bool Lose(Account account)
		{
			if (Playing(account) == null)
				return false;
			account.PlayingQuest = 0;
			account.PlayingDrops.Clear();
			return true;
		}

		// A time crack's boss fight in the account's open crack of that index (the crack's quest), which the fight uses up;
		// the friends summoned (at most the crack's members) can't be summoned again for a day. They don't come along.
		ResponseBase CreateCrack(Session session, Req_CreateCrack req)
		{
			Account account = Character(session);
			JsonNode quest = data.Quest(req.crack_index, req.crack_level);
			CrackData open = account == null ? null : OwnCrack(account, req.crack_index);
			List<Friend> summoned = account == null ? null : account.Summonable(req.friends, Account.Clock());
			if (open == null || data.Crack(req.crack_index) == null || quest == null || summoned == null || summoned.Count > CrackMembers)
				return Refuse();
			account.Cracks.Remove(open);
			account.CrackEnds.Remove(CrackKey(open));
			foreach (Friend friend in summoned)
				friend.SummonDate = Account.Clock().AddDays(1);

			Play(account, quest);
			Res_CreateCrack res = new Res_CreateCrack();
			res.crack_index = req.crack_index;
			res.character_buff = account.Buffs;
			res.comrade_data = new List<SpawnComradeData>();
			res.boss_data = Bosses(account, quest, SpawnerType.TYPE_BOSS);
			return res;
		}

		// The crack's boss beaten: the quest's gold and exp, and the drops picked up.
		ResponseBase SuccessCrack(Session session, Req_SuccessCrack req)
		{
			Account account = Character(session);
			JsonNode quest = Playing(account);
			if (quest == null)
				return Refuse();

			Res_SuccessCrack res = new Res_SuccessCrack();
			res.achieve_update_datas = new List<MyAchievementData>();
			res.total_remain_items = Win(account, quest, req.items_drop, out res.get_gold, out res.get_exp, true);
			res.get_items_drop = Got(res.total_remain_items);
			res.get_quest_Items = new List<ItemData>();
			res.clear_rank = (int)ClearRankType.S;
			res.remain_gold = account.Gold;
			res.remain_exp = account.Exp;
			return res;
		}

		ResponseBase FailCrack(Session session, Req_FailCrack req)
		{
			Account account = Character(session);
			if (!Lose(account))
				return Refuse();

			Res_FailCrack res = new Res_FailCrack();
			res.achieve_update_datas = new List<MyAchievementData>();
			return res;
		}

		// A world boss fight at a grade, for the grade's start price in bone: the grade's quest and its boss.
		ResponseBase CreateWorldboss(Session session, Req_CreateWorldboss req)
		{
			Account account = Character(session);
			JsonNode boss = data.WorldBoss(req.boss_index, req.boss_grade);
			JsonNode quest = data.Quest(req.boss_index, req.boss_grade);
			if (account == null || boss == null || quest == null || account.Bone < GameData.Int(boss, "StartPrice"))
				return Refuse();
			account.Bone -= GameData.Int(boss, "StartPrice");

			Play(account, quest);
			Res_CreateWorldboss res = new Res_CreateWorldboss();
			res.character_buff = account.Buffs;
			res.comrade_data = new List<SpawnComradeData>();
			res.boss_data = Bosses(account, quest, SpawnerType.Boss);
			res.boss_index = req.boss_index;
			res.remain_bone = account.Bone;
			return res;
		}

		// A value kept by world boss, 0 when none is.
		static int Lookup(Dictionary<int, int> values, int boss)
		{
			int value;
			return values.TryGetValue(boss, out value) ? value : 0;
		}

		// The seconds until the character's next free level-down of that boss (0: it is free now).
		static int FreeLevelDownSec(Account account, int boss)
		{
			DateTime free;
			return account.WorldBossFreeDowns.TryGetValue(boss, out free) ? Math.Max(0, (int)(free - Account.Clock()).TotalSeconds) : 0;
		}

		// The world boss beaten: the grade's quest gold and exp, and the drops picked up; a clear counts toward the next
		// grade, which the grade's clears reach (its level-up gem the first time that grade is reached).
		ResponseBase SuccessWorldboss(Session session, Req_SuccessWorldboss req)
		{
			Account account = Character(session);
			JsonNode quest = Playing(account);
			if (quest == null)
				return Refuse();
			int boss = GameData.Int(quest, "Index"), grade = GameData.Int(quest, "QuestLevel");
			JsonNode row = data.WorldBoss(boss, grade);
			account.WorldBossClears[boss] = Lookup(account.WorldBossClears, boss) + 1;
			if (row != null && data.WorldBoss(boss, grade + 1) != null && account.WorldBossClears[boss] >= GameData.Int(row, "LevelUpClearCount"))
			{
				account.WorldBossGrades[boss] = grade + 1;
				account.WorldBossClears[boss] = 0;
				if (grade + 1 > Lookup(account.WorldBossTopGrades, boss))
				{
					account.WorldBossTopGrades[boss] = grade + 1;
					account.Gem += GameData.Int(row, "LevelUpRewardGem");
				}
			}

			Res_SuccessWorldboss res = new Res_SuccessWorldboss();
			res.achieve_update_datas = new List<MyAchievementData>();
			res.total_remain_items = Win(account, quest, req.items_drop, out res.get_gold, out res.get_exp, true);
			res.get_items_drop = Got(res.total_remain_items);
			res.get_quest_Items = new List<ItemData>();
			res.clear_rank = req.isdamage ? (int)ClearRankType.A : (int)ClearRankType.S;
			res.boss_index = GameData.Int(quest, "Index");
			res.boss_level = GameData.Int(quest, "QuestLevel");
			res.remain_gold = account.Gold;
			res.remain_exp = account.Exp;
			return res;
		}

		// The boss fought a grade lower, its clears gone: free once a day, else for the grade's level-down price in gem and
		// five more for each level the character stands above the boss.
		ResponseBase WorldbossLevelDown(Session session, Req_WorldbossLevelDown req)
		{
			Account account = Character(session);
			int lowest, grade = WorldBossGrade(account, req.boss_index, out lowest);
			JsonNode row = data.WorldBoss(req.boss_index, grade);
			JsonNode quest = data.Quest(req.boss_index, grade);
			if (grade <= lowest || row == null || quest == null)
				return Refuse();

			if (FreeLevelDownSec(account, req.boss_index) == 0)
				account.WorldBossFreeDowns[req.boss_index] = Account.Clock().AddDays(1);
			else
			{
				JsonNode monster = data.Monster(GameData.Int(quest, "Boss"));
				int price = GameData.Int(row, "LevelDownPrice") + Math.Max(0, data.Level(account.Exp) - GameData.Int(monster, "Level")) * 5;
				if (account.Gem < price)
					return Refuse();
				account.Gem -= price;
			}
			account.WorldBossGrades[req.boss_index] = grade - 1;
			account.WorldBossClears[req.boss_index] = 0;

			Res_WorldbossLevelDown res = new Res_WorldbossLevelDown();
			res.boss_grade = (byte)(grade - 1);
			res.clear_count = 0;
			res.remain_free_grade_down_sec = FreeLevelDownSec(account, req.boss_index);
			res.remain_gem = account.Gem;
			return res;
		}

		ResponseBase FailWorldboss(Session session, Req_FailWorldboss req)
		{
			Account account = Character(session);
			if (!Lose(account))
				return Refuse();

			Res_FailWorldboss res = new Res_FailWorldboss();
			res.achieve_update_datas = new List<MyAchievementData>();
			return res;
		}

		// A despair floor: its quest's monsters (the floor's quest row holds them); it counts as a try (the camp lets no more
		// than the row allows start; a retry from the game is not held back).
		ResponseBase CreateDespair(Session session, Req_CreateDespair req)
		{
			Account account = Character(session);
			JsonNode quest = data.Quest(req.despair_index, req.despair_lev);
			if (account == null || data.Despair(req.despair_index, req.despair_lev) == null || quest == null)
				return Refuse();

			account.DespairTries++;
			Play(account, quest);
			Res_CreateDespair res = new Res_CreateDespair();
			res.character_buff = account.Buffs;
			res.object_data = new List<SpawnObjectData>();
			res.comrade_data = Companions(account.Friends);
			res.monster_data = Monsters(account, quest);
			return res;
		}

		// The despair floor cleared: the floor's gold, exp and souls; the floors reached go up to it.
		ResponseBase SuccessDespair(Session session, Req_SuccessDespair req)
		{
			Account account = Character(session);
			JsonNode floor = Playing(account) == null ? null : data.Despair(account.PlayingQuest, account.PlayingQuestLevel);
			if (floor == null)
				return Refuse();

			Res_SuccessDespair res = new Res_SuccessDespair();
			res.achieve_update_datas = new List<MyAchievementData>();
			res.total_remain_items = new List<InventoryData>();
			res.get_gold = GameData.Int(floor, "RewardGold");
			res.get_exp = GameData.Int(floor, "RewardEXP");
			account.Gold += res.get_gold;
			account.Exp += res.get_exp;
			account.DespairSoul += GameData.Int(floor, "RewardSoul");
			int reached = data.DespairFloors(account.PlayingQuestLevel).FindIndex(f => GameData.Int(f, "QuestIndex") == account.PlayingQuest) + 1;
			account.DespairFloor = Math.Max(account.DespairFloor, reached);
			account.PlayingQuest = 0;
			res.remain_gold = account.Gold;
			res.remain_exp = account.Exp;
			return res;
		}

		// In the despair floor being played: a retry after a death, paid in gem (six times the gem item's price for each death
		// so far), or a friend called from its tombstone, paid in bone (the call item's price; the bone left is the count).
		ResponseBase DespairUseConsumable(Session session, Req_DespairUseConsumable req)
		{
			Account account = Character(session);
			if (Playing(account) == null || data.Despair(account.PlayingQuest, account.PlayingQuestLevel) == null
				|| !(req.use_type == (int)ItemType.BONEITEM ? PayFriendCall(account) : req.use_type == (int)ItemType.RetryTicket && PayRevival(account, 6)))
				return Refuse();

			Res_DespairUseConsumable res = new Res_DespairUseConsumable();
			res.return_type = req.use_type;
			res.remain_count = req.use_type == (int)ItemType.BONEITEM ? account.Bone : 0;
			res.remain_gem = account.Gem;
			return res;
		}

		// The item whose price in bone calls a friend from its tombstone.
		const int FriendCall = 96001;

		// Pays a friend's call from its tombstone; false when short of bone.
		bool PayFriendCall(Account account)
		{
			int call = GameData.Int(data.Item(FriendCall), "BuyPrice");
			if (account.Bone < call)
				return false;
			account.Bone -= call;
			return true;
		}

		// The friends who fight beside the player (called from the level's tombstones, or summoned to a plunder): copies of
		// them, "F1", "F2".
		List<SpawnComradeData> Companions(IEnumerable<Friend> friends)
		{
			return friends.Select(f => CharacterBySn(f.CharacterSn)).Where(o => o != null).Take(2)
				.Select((o, i) => new SpawnComradeData { uid = "F" + (i + 1), spawner_type = SpawnerType.Companion, comrade_data = Copy(o) }).ToList();
		}

		ResponseBase FailDespair(Session session, Req_FailDespair req)
		{
			Account account = Character(session);
			if (!Lose(account))
				return Refuse();

			Res_FailDespair res = new Res_FailDespair();
			res.achieve_update_datas = new List<MyAchievementData>();
			return res;
		}
	}
}
