// Stand-in for the game's server: the forge requests: upgrade with stones, enchant shards and shard slots, recipes and
// compose, material purchase, reforge, bonus reset, bonus passive upgrade, transcendence.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using BMNet;

namespace GameServer
{
	public partial class Handlers
	{
		// Amber (item 97203) a slot past the third bought one costs, by the number of slots bought so far.
		const int Amber = 97203;
		static readonly Dictionary<int, int> AmberPrices = new Dictionary<int, int> { { 3, 10 }, { 4, 30 }, { 5, 50 }, { 6, 75 }, { 7, 100 } };

		// The count held of an item (all its entries).
		static int Count(Account account, int index)
		{
			int count = 0;
			foreach (InventoryData item in account.Inventory)
			{
				if (item.item_index == index)
					count += item.item_count;
			}
			return count;
		}

		// Stones (of the type the item's category takes) give their UpgradeExp and cost their BuyPrice in gold each;
		// the item steps to its UpgradeIndex item while its EXP reaches the step's UpgradeExp.
		ResponseBase ItemUpgrade(Session session, Req_ItemUpgrade req)
		{
			Account account = Character(session);
			InventoryData item = account == null ? null : Held(account, req.inven_sn, req.item_index);
			JsonNode row = item == null ? null : data.Item(item.item_index);
			if (row == null || GameData.Int(row, "UpgradeIndex") == 0 || req.ugr_stone == null || req.ugr_stone.Count == 0)
				return Refuse();

			ItemType stoneType = GameData.Category(row) == ItemCategory.Weapon ? ItemType.UpgradeStone_Weapon : ItemType.UpgradeStone_Armor;
			int exp = 0, price = 0;
			foreach (ItemData used in req.ugr_stone)
			{
				InventoryData stone = Held(account, used.inven_sn, used.item_index);
				JsonNode stoneRow = data.Item(used.item_index);
				if (stone == null || GameData.Type(stoneRow) != stoneType || used.item_count <= 0 || used.item_count > stone.item_count)
					return Refuse();
				exp += GameData.Int(stoneRow, "UpgradeExp") * used.item_count;
				price += GameData.Int(stoneRow, "BuyPrice") * used.item_count;
			}
			if (account.Gold < price)
				return Refuse();

			Res_ItemUpgrade res = new Res_ItemUpgrade();
			res.remain_stone = new List<ItemData>();
			foreach (ItemData used in req.ugr_stone)
				res.remain_stone.Add(Take(account, Held(account, used.inven_sn, used.item_index), used.item_count));
			account.Gold -= price;

			item.item_exp += exp;
			item.get_item_count = 0;
			while (GameData.Int(row, "UpgradeIndex") != 0 && item.item_exp >= GameData.Int(row, "UpgradeExp"))
			{
				item.item_exp -= GameData.Int(row, "UpgradeExp");
				item.item_index = GameData.Int(row, "UpgradeIndex");
				item.get_item_count = 1;
				row = data.Item(item.item_index);
			}
			if (GameData.Int(row, "UpgradeIndex") == 0)
				item.item_exp = 0;

			res.upgrade_item = item;
			res.remain_gold = account.Gold;
			return res;
		}

		// A shard goes into the item's empty socket of that number, for the shard's BuyPrice in gold.
		ResponseBase ItemEnchantReg(Session session, Req_ItemEnchantReg req)
		{
			Account account = Character(session);
			InventoryData item = account == null ? null : Held(account, req.inven_sn, req.item_index);
			InventoryData shard = account == null ? null : Held(account, req.shard_inven_sn, req.shard_item_index);
			JsonNode shardRow = data.Item(req.shard_item_index);
			SocketData socket = item == null ? null : item.items_socket.Find(x => x.socket_arr == req.shard_slot_num && x.socket_index == 0);
			if (socket == null || shard == null || GameData.Category(shardRow) != ItemCategory.SHARD || account.Gold < GameData.Int(shardRow, "BuyPrice"))
				return Refuse();

			account.Gold -= GameData.Int(shardRow, "BuyPrice");
			socket.socket_index = req.shard_item_index;
			item.get_item_count = 0;

			Res_ItemEnchantReg res = new Res_ItemEnchantReg();
			res.remain_shard = Take(account, shard, 1);
			res.remain_item = item;
			res.remain_gold = account.Gold;
			return res;
		}

		// The shard in that socket comes back out whole, for twice its grade in gem.
		ResponseBase ItemEnchantDel(Session session, Req_ItemEnchantDel req)
		{
			Account account = Character(session);
			InventoryData item = account == null ? null : Held(account, req.inven_sn, req.item_index);
			SocketData socket = item == null || req.shard_item_index == 0 ? null
				: item.items_socket.Find(x => x.socket_arr == req.shard_slot_num && x.socket_index == req.shard_item_index);
			int price = GameData.Int(data.Item(req.shard_item_index), "Grade") * 2;
			if (socket == null || account.Gem < price)
				return Refuse();

			account.Gem -= price;
			socket.socket_index = 0;
			item.get_item_count = 0;

			Res_ItemEnchantDel res = new Res_ItemEnchantDel();
			res.new_shard = Give(account, req.shard_item_index, 1);
			res.remain_item = item;
			res.remain_gem = account.Gem;
			return res;
		}

		// One more (empty, bought) socket, up to the item's LimitShardSlot; the first three bought cost AddShardSlotPrice
		// in gem times the socket's number, the next ones amber.
		ResponseBase BuyShardSlot(Session session, Req_BuyShardSlot req)
		{
			Account account = Character(session);
			InventoryData item = OpenSlot(account, req.inven_sn, false);
			int price = item == null ? 0 : GameData.Int(data.Item(item.item_index), "AddShardSlotPrice") * (item.items_socket.Count + 1);
			if (item == null || account.Gem < price)
				return Refuse();

			account.Gem -= price;
			AddSocket(item);

			Res_BuyShardSlot res = new Res_BuyShardSlot();
			res.item_info = item;
			res.remain_gem = account.Gem;
			return res;
		}

		ResponseBase BuyLimitShardSlot(Session session, Req_BuyLimitShardSlot req)
		{
			Account account = Character(session);
			InventoryData item = OpenSlot(account, req.inven_sn, true);
			int price;
			if (item == null || !AmberPrices.TryGetValue(item.items_socket.FindAll(x => !x.isfree).Count, out price) || Count(account, Amber) < price)
				return Refuse();

			Res_BuyLimitShardSlot res = new Res_BuyLimitShardSlot();
			res.item_material = new List<ItemData>();
			foreach (InventoryData amber in account.Inventory.FindAll(x => x.item_index == Amber))
			{
				int taken = Math.Min(price, amber.item_count);
				price -= taken;
				res.item_material.Add(Take(account, amber, taken));
			}
			AddSocket(item);
			res.item_info = item;
			return res;
		}

		ResponseBase RecipeUnlockedList(Session session, Req_RecipeUnlockedList req)
		{
			Account account = Character(session);
			if (account == null)
				return Refuse();

			Res_RecipeUnlockedList res = new Res_RecipeUnlockedList();
			res.recipe_indexes = new List<int>(account.UnlockedRecipes);
			return res;
		}

		// A recipe not unlocked yet, for its UnlockPrice in gem.
		ResponseBase RecipeUnlock(Session session, Req_RecipeUnlock req)
		{
			Account account = Character(session);
			JsonNode recipe = data.Recipe(req.index);
			if (account == null || recipe == null || account.UnlockedRecipes.Contains(req.index) || account.Gem < GameData.Int(recipe, "UnlockPrice"))
				return Refuse();

			account.Gem -= GameData.Int(recipe, "UnlockPrice");
			account.UnlockedRecipes.Add(req.index);

			Res_RecipeUnlock res = new Res_RecipeUnlock();
			res.index = req.index;
			res.remain_gem = account.Gem;
			return res;
		}

		// The item's recipe (its ComposeIndex), made count times (the main item's count): its materials, the sub items
		// (with the main one, as many as the item's Compose) and Price gold each time go; ResultCount of its result comes,
		// keeping the main item's skills, sockets and transcendence. The recipe must be unlocked or the level reached.
		ResponseBase ComposeItem(Session session, Req_ComposeItem req)
		{
			Account account = Character(session);
			InventoryData main = account == null || req.compose_main == null ? null : Held(account, req.compose_main.inven_sn, req.compose_main.item_index);
			JsonNode row = main == null ? null : data.Item(main.item_index);
			JsonNode recipe = row == null ? null : data.Recipe(GameData.Int(row, "ComposeIndex"));
			int times = req.compose_main == null ? 0 : req.compose_main.item_count;
			List<ItemData> materials = req.compose_material ?? new List<ItemData>();
			List<ItemData> subs = req.compose_sub ?? new List<ItemData>();
			if (recipe == null || GameData.Int(row, "Compose") <= 0 || times <= 0 || times > main.item_count
				|| (!account.UnlockedRecipes.Contains(GameData.Int(recipe, "Index")) && data.Level(account.Exp) < GameData.Int(recipe, "MakeNeedLevel"))
				|| account.Gold < GameData.Int(recipe, "Price") * times)
				return Refuse();

			// What each entry gives up: the main item, the recipe's materials, the subs (same category and grade).
			Dictionary<InventoryData, int> taken = new Dictionary<InventoryData, int> { { main, times } };
			foreach (JsonNode material in recipe["Materials"].AsArray())
			{
				int index = GameData.Int(material, "Index");
				ItemData given = materials.Find(x => x.item_index == index);
				InventoryData held = given == null ? null : Held(account, given.inven_sn, index);
				if (held == null)
					return Refuse();
				int used;
				taken.TryGetValue(held, out used);
				taken[held] = used + GameData.Int(material, "Value") * times;
			}
			int subCount = 0;
			foreach (ItemData sub in subs)
			{
				InventoryData held = Held(account, sub.inven_sn, sub.item_index);
				JsonNode subRow = data.Item(sub.item_index);
				if (held == null || held.is_lock || sub.item_count <= 0 || GameData.Category(subRow) != GameData.Category(row)
					|| GameData.Int(subRow, "Grade") != GameData.Int(row, "Grade"))
					return Refuse();
				int used;
				taken.TryGetValue(held, out used);
				taken[held] = used + sub.item_count;
				subCount += sub.item_count;
			}
			if (subCount + 1 < GameData.Int(row, "Compose"))
				return Refuse();
			foreach (KeyValuePair<InventoryData, int> pair in taken)
			{
				if (pair.Value > pair.Key.item_count)
					return Refuse();
			}

			Res_ComposeItem res = new Res_ComposeItem();
			List<SkillData> skills = main.items_skill;
			List<SocketData> sockets = main.items_socket;
			int transcendence = main.transcendence_level;
			Dictionary<InventoryData, ItemData> left = new Dictionary<InventoryData, ItemData>();
			foreach (KeyValuePair<InventoryData, int> pair in taken)
				left[pair.Key] = Take(account, pair.Key, pair.Value);
			Converter<ItemData, ItemData> remain = x =>
			{
				foreach (KeyValuePair<InventoryData, ItemData> pair in left)
				{
					if (pair.Key.inven_sn == x.inven_sn)
						return pair.Value;
				}
				return x;
			};
			res.compose_main = left[main];
			res.compose_material = materials.ConvertAll(remain);
			res.compose_sub = subs.ConvertAll(remain);
			account.Gold -= GameData.Int(recipe, "Price") * times;

			InventoryData result = Give(account, GameData.Int(recipe, "ResultIndex"), GameData.Int(recipe, "ResultCount") * times);
			if (GameData.Int(data.Item(result.item_index), "MaxCount") <= 1)
			{
				result.items_skill = skills;
				result.items_socket = sockets;
				result.transcendence_level = transcendence;
			}
			res.compose_result = result;
			res.remain_gold = account.Gold;
			return res;
		}

		// A material bought outright: BuyPrice each, in the currency of its BuyType (gem or gold).
		ResponseBase ItemMaterialBuy(Session session, Req_ItemMaterialBuy req)
		{
			Account account = Character(session);
			JsonNode row = data.Item(req.item_index);
			TradeType type = row == null ? TradeType.None : GameData.BuyType(row);
			int price = GameData.Int(row, "BuyPrice") * req.buy_count;
			if (account == null || req.buy_count <= 0 || (type != TradeType.Gem && type != TradeType.Gold)
				|| (type == TradeType.Gem ? account.Gem : account.Gold) < price)
				return Refuse();

			if (type == TradeType.Gem)
				account.Gem -= price;
			else
				account.Gold -= price;

			Res_ItemMaterialBuy res = new Res_ItemMaterialBuy();
			res.itembuy_data = Give(account, req.item_index, req.buy_count);
			res.remain_gold = account.Gold;
			res.remain_gem = account.Gem;
			return res;
		}

		// New bonus skills for the reforge price (ReforgingSkillPrice, once more per 5 grades) in gem, on items past grade 15:
		// MinSkillCount skills at their least point, drawn in the skill table's order after the item's first one.
		ResponseBase ChangeItemSkill(Session session, Req_ChangeItemSkill req)
		{
			Account account = Character(session);
			InventoryData item = account == null ? null : account.Inventory.Find(x => x.inven_sn == req.inven_sn);
			JsonNode row = item == null ? null : data.Item(item.item_index);
			int price = GameData.Int(row, "ReforgingSkillPrice") * (1 + GameData.Int(row, "Grade") / 5);
			List<JsonNode> skills = data.Skills();
			if (row == null || GameData.Int(row, "Grade") <= 15 || GameData.Int(row, "MaxSkillCount") == 0 || skills.Count == 0 || account.Gem < price)
				return Refuse();

			int first = item.items_skill.Count == 0 ? -1 : skills.FindIndex(x => GameData.SkillIndex(x) == item.items_skill[0].skill_index);
			item.items_skill = new List<SkillData>();
			for (int i = 1; i <= Math.Min(GameData.Int(row, "MinSkillCount"), skills.Count); i++)
			{
				JsonNode skill = skills[(first + i) % skills.Count];
				item.items_skill.Add(new SkillData { skill_index = GameData.SkillIndex(skill), skill_point = GameData.Int(skill, "MinValue") });
			}
			account.Gem -= price;
			item.get_item_count = 0;

			Res_ChangeItemSkill res = new Res_ChangeItemSkill();
			res.item_info = item;
			res.remain_gem = account.Gem;
			return res;
		}

		// Takes the materials of a recipe (Index and a count field), as the request names them; null when one isn't held.
		List<ItemData> Pay(Account account, JsonArray recipe, string count, List<ItemData> given)
		{
			List<InventoryData> held = new List<InventoryData>();
			foreach (JsonNode material in recipe)
			{
				ItemData item = given == null ? null : given.Find(x => x.item_index == GameData.Int(material, "Index"));
				InventoryData entry = item == null ? null : Held(account, item.inven_sn, item.item_index);
				if (entry == null || entry.item_count < GameData.Int(material, count))
					return null;
				held.Add(entry);
			}
			List<ItemData> left = new List<ItemData>();
			for (int i = 0; i < held.Count; i++)
				left.Add(Take(account, held[i], GameData.Int(recipe[i], count)));
			return left;
		}

		// Polish: the recipe of the item's BonusReset (its Price in gold and its materials) raises each bonus (attack,
		// element, abnormal) still below the item's Lookup maximum by one, the least of the range it would be drawn from.
		ResponseBase BounsReset(Session session, Req_BounsReset req)
		{
			Account account = Character(session);
			InventoryData item = account == null || req.bonusreset_item == null ? null : Held(account, req.bonusreset_item.inven_sn, req.bonusreset_item.item_index);
			JsonNode row = item == null ? null : data.Item(item.item_index);
			JsonNode recipe = row == null ? null : data.Recipe(GameData.Int(row, "BonusReset"));
			if (recipe == null || account.Gold < GameData.Int(recipe, "Price"))
				return Refuse();
			List<ItemData> left = Pay(account, recipe["Materials"].AsArray(), "Value", req.bonusreset_material);
			if (left == null)
				return Refuse();

			account.Gold -= GameData.Int(recipe, "Price");
			JsonNode lookup = row["Lookup"];
			item.bonusattack = Math.Min(item.bonusattack + 1, GameData.Int(lookup, "BonusAttackPower"));
			item.bonuselement = Math.Min(item.bonuselement + 1, GameData.Int(lookup, "BonusElementPower"));
			item.bonusabnormal = Math.Min(item.bonusabnormal + 1, GameData.Int(lookup, "BonusAbnormalPower"));
			item.get_item_count = 1;

			Res_BounsReset res = new Res_BounsReset();
			res.bonusreset_item_result = item;
			res.bonusreset_material_result = left;
			res.remain_gold = account.Gold;
			return res;
		}

		// A bonus skill one point up: the SystemData_BonusPassiveUpgrade row of its point names the gem and materials.
		ResponseBase BonusPassiveUpgrade(Session session, Req_BonusPassiveUpgrade req)
		{
			Account account = Character(session);
			InventoryData item = account == null || req.item_main == null ? null : Held(account, req.item_main.inven_sn, req.item_main.item_index);
			SkillData skill = item == null ? null : item.items_skill.Find(x => x.skill_index == req.type);
			JsonNode upgrade = skill == null ? null : data.BonusPassiveUpgrade(skill.skill_point);
			if (upgrade == null || account.Gem < GameData.Int(upgrade, "Gem"))
				return Refuse();
			List<ItemData> left = Pay(account, upgrade["Materials"].AsArray(), "Amount", req.item_material);
			if (left == null)
				return Refuse();

			account.Gem -= GameData.Int(upgrade, "Gem");
			skill.skill_point++;
			item.get_item_count = 1;

			Res_BonusPassiveUpgrade res = new Res_BonusPassiveUpgrade();
			res.item_result = item;
			res.item_material = left;
			res.remain_gem = account.Gem;
			return res;
		}

		// Items of the same category (grade 16 up, not worn or locked) go into the main one: each gives its TranscendenceEXP
		// (and 7/10 of the SumExp of its own transcendence level) for its TranscendenceGold; the main item's level rises while
		// its EXP reaches the level's Exp in SystemData_Transcendence (a row of Exp 0 is the last level).
		ResponseBase ItemTranscendence(Session session, Req_ItemTranscendence req)
		{
			Account account = Character(session);
			InventoryData main = account == null || req.item_main == null ? null : Held(account, req.item_main.inven_sn, req.item_main.item_index);
			JsonNode row = main == null ? null : data.Item(main.item_index);
			JsonNode level = row == null ? null : data.Transcendence(GameData.Int(row, "TranscendenceIndex"), main.transcendence_level);
			if (level == null || GameData.Int(level, "Exp") == 0 || req.item_material == null || req.item_material.Count == 0)
				return Refuse();

			float exp = 0;
			int price = 0;
			foreach (ItemData_Transcendence used in req.item_material)
			{
				InventoryData item = Held(account, used.inven_sn, used.item_index);
				JsonNode itemRow = data.Item(used.item_index);
				if (item == null || item == main || item.is_lock || item.item_state == 1 || GameData.Category(itemRow) != GameData.Category(row)
					|| GameData.Int(itemRow, "Grade") < 16)
					return Refuse();
				JsonNode own = data.Transcendence(GameData.Int(itemRow, "TranscendenceIndex"), item.transcendence_level);
				exp += GameData.Int(itemRow, "TranscendenceEXP") + (own == null ? 0 : GameData.Int(own, "SumExp") * 0.7f);
				price += GameData.Int(itemRow, "TranscendenceGold");
			}
			if (account.Gold < price)
				return Refuse();

			Res_ItemTranscendence res = new Res_ItemTranscendence();
			res.item_material = new List<ItemData_Transcendence>();
			foreach (ItemData_Transcendence used in req.item_material)
			{
				ItemData left = Take(account, Held(account, used.inven_sn, used.item_index), 1);
				res.item_material.Add(new ItemData_Transcendence { inven_sn = left.inven_sn, item_index = left.item_index, item_count = left.item_count });
			}
			account.Gold -= price;

			main.transcendence_exp += (int)Math.Floor(exp);
			main.get_item_count = 0;
			while (GameData.Int(level, "Exp") != 0 && main.transcendence_exp >= GameData.Int(level, "Exp"))
			{
				main.transcendence_exp -= GameData.Int(level, "Exp");
				main.transcendence_level++;
				main.get_item_count = 1;
				level = data.Transcendence(GameData.Int(row, "TranscendenceIndex"), main.transcendence_level);
				if (level == null)
					break;
			}
			if (level == null || GameData.Int(level, "Exp") == 0)
				main.transcendence_exp = 0;

			res.item_result = main;
			res.remain_gold = account.Gold;
			return res;
		}

		// The held item that can take one more socket (below its LimitShardSlot), bought with amber (past three bought
		// sockets) or gem; else null.
		InventoryData OpenSlot(Account account, long sn, bool amber)
		{
			InventoryData item = account == null ? null : account.Inventory.Find(x => x.inven_sn == sn);
			return item != null && item.items_socket.Count < GameData.Int(data.Item(item.item_index), "LimitShardSlot")
				&& (item.items_socket.FindAll(x => !x.isfree).Count >= 3) == amber ? item : null;
		}

		static void AddSocket(InventoryData item)
		{
			item.items_socket.Add(new SocketData { socket_arr = item.items_socket.Count + 1, socket_index = 0, isfree = false });
			item.get_item_count = 0;
		}
	}
}
