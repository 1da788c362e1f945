// Stand-in for the game's server: quests created, won and lost (Req_CreateQuest, Req_SuccessQuest, Req_FailQuest), and revivals in them (Req_UseConsumable).
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using BMNet;

namespace GameServer
{
	public partial class Handlers
	{
		// A quest is open when it has no previous quest or the account cleared that one. Its level (engine data) holds one
		// monster spawner per monster of the quest's row, "M1", "M2", ...; the n-th monster carries the n-th drop item (0:
		// none), and the drop items past the monsters' lie in treasure boxes, "B1", ..., one each; an altar quest's level holds
		// the friends' tombstones.
		ResponseBase CreateQuest(Session session, Req_CreateQuest req)
		{
			Account account = Character(session);
			JsonNode quest = data.Quest(req.quest_index, req.quest_level);
			if (account == null || quest == null)
				return Refuse();
			int prev = GameData.Int(quest, "PrevIndex");
			if (prev != 0 && !account.ClearedQuest(prev, GameData.Int(quest, "PrevLevel")))
				return Refuse();

			account.PlayingQuest = req.quest_index;
			account.PlayingQuestLevel = req.quest_level;
			account.PlayingDrops = new List<ItemData>();
			account.PlayingRevivePotions = GameData.Int(quest, "RevivePotion");
			account.PlayingRevivals = 0;

			Res_CreateQuest res = new Res_CreateQuest();
			res.character_buff = account.Buffs;
			res.item_data = new List<SpawnItemBoxData>();
			res.object_data = new List<SpawnObjectData>();
			res.comrade_data = (string)quest["QuestType"] == "eQuest_Altar" ? Companions(account.Friends) : new List<SpawnComradeData>();
			res.monster_data = Monsters(account, quest);
			List<int> drops = GameData.Ints(quest, "DropItems");
			for (int i = res.monster_data.Count; i < drops.Count; i++)
			{
				ItemData drop = new ItemData { item_index = drops[i], item_count = 1 };
				SpawnItemBoxData box = new SpawnItemBoxData { uid = "B" + (i - res.monster_data.Count + 1), spawner_type = SpawnerType.ItemBox };
				box.drop_items = new List<ItemData> { drop };
				account.PlayingDrops.Add(drop);
				res.item_data.Add(box);
			}
			return res;
		}

		// The quest's gold and exp, and the drops picked up that its monsters carried; the quest is cleared (rank S
		// without damage taken, else A), which opens the quests that follow it.
		ResponseBase SuccessQuest(Session session, Req_SuccessQuest req)
		{
			Account account = Character(session);
			JsonNode quest = account == null ? null : data.Quest(account.PlayingQuest, account.PlayingQuestLevel);
			if (quest == null)
				return Refuse();

			Res_SuccessQuest res = new Res_SuccessQuest();
			res.achieve_update_datas = new List<MyAchievementData>();
			res.total_remain_items = new List<InventoryData>();
			res.get_items_drop = new List<ItemData>();
			res.get_quest_Items = new List<ItemData>();
			res.get_first_clear_item = new List<ItemData>();
			// the game counts the drops picked up per item: as many of the quest's drops of that item as it counts
			foreach (ItemData picked in req.items_drop ?? new List<ItemData>())
			{
				for (int left = picked.item_count; left > 0; )
				{
					ItemData drop = account.PlayingDrops.Find(d => d.item_index == picked.item_index);
					if (drop == null)
						break;
					account.PlayingDrops.Remove(drop);
					left -= drop.item_count;
					InventoryData item = Grant(account, RewardType.ITEM, drop.item_index, drop.item_count);
					if (item == null)
						continue;
					res.total_remain_items.Add(item);
					res.get_items_drop.Add(new ItemData { inven_sn = item.inven_sn, item_index = item.item_index, item_count = drop.item_count });
				}
			}

			res.get_gold = Paid(account, quest, "Gold");
			res.get_exp = Paid(account, quest, "EXP");
			account.Gold += res.get_gold;
			account.Exp += res.get_exp;
			res.clear_rank = req.isdamage ? (int)ClearRankType.A : (int)ClearRankType.S;
			account.ClearQuest(account.PlayingQuest, account.PlayingQuestLevel, (byte)res.clear_rank);
			account.PlayingQuest = 0;

			res.remain_gold = account.Gold;
			res.remain_exp = account.Exp;
			res.remain_bone = account.Bone;
			return res;
		}

		// A revival in the quest being played: with one of its revival potions (no trade), or paid in gem (the gem item's
		// price for each death so far) or, on the first death without potions, in gold (the gold item's price for each
		// started ten levels). Other consumables are not served.
		ResponseBase UseConsumable(Session session, Req_UseConsumable req)
		{
			Account account = Character(session);
			if (account == null || account.PlayingQuest == 0 || (req.use_type != (int)ItemType.REVIVAL && req.use_type != (int)ItemType.Summon))
				return Refuse();
			if (req.use_type == (int)ItemType.Summon)	// a friend called from its tombstone, for the call item's bone
				return PayFriendCall(account)
					? new Res_UseConsumable { return_type = req.use_type, remain_count = account.Bone, remain_gold = account.Gold, remain_gem = account.Gem }
					: Refuse();

			switch ((TradeType)req.trade_type)
			{
			case TradeType.GEM:
				int gem = GameData.Int(data.Item(GemItem), "BuyPrice") * (account.PlayingRevivals + 1);
				if (account.Gem < gem)
					return Refuse();
				account.Gem -= gem;
				break;
			case TradeType.GOLD:
				int gold = GameData.Int(data.Item(GoldItem), "BuyPrice") * (int)Math.Ceiling(data.Level(account.Exp) / 10f);
				if (account.PlayingRevivals != 0 || account.PlayingRevivePotions > 0 || account.Gold < gold)
					return Refuse();
				account.Gold -= gold;
				break;
			default:
				if (account.PlayingRevivePotions <= 0)
					return Refuse();
				account.PlayingRevivePotions--;
				break;
			}
			account.PlayingRevivals++;

			Res_UseConsumable res = new Res_UseConsumable();
			res.return_type = req.use_type;
			res.remain_count = account.PlayingRevivePotions;
			res.remain_gold = account.Gold;
			res.remain_gem = account.Gem;
			return res;
		}

		ResponseBase FailQuest(Session session, Req_FailQuest req)
		{
			Account account = Character(session);
			if (account == null || account.PlayingQuest == 0)
				return Refuse();
			account.PlayingQuest = 0;
			account.PlayingDrops.Clear();

			Res_FailQuest res = new Res_FailQuest();
			res.achieve_update_datas = new List<MyAchievementData>();
			return res;
		}
	}
}
