// Stand-in for the game's server: the barracks (inventory) requests: equip, lock, sell, disassemble, use an EXP item, open a box, expand the inventory.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using BMNet;

namespace GameServer
{
	public partial class Handlers
	{
		// The accounts the server keeps (a test looks at what a job left in them).
		public IEnumerable<Account> Accounts
		{
			get { return accounts.Values; }
		}

		// The account's item with that serial number and index, or null.
		static InventoryData Held(Account account, long sn, int index)
		{
			InventoryData item = account.Inventory.Find(x => x.inven_sn == sn);
			return item != null && item.item_index == index ? item : null;
		}

		// The slot an item is worn in: every weapon in the one weapon slot, armour and accessories by their type; null for what isn't worn.
		static string EquipSlot(JsonNode row)
		{
			ItemCategory category = GameData.Category(row);
			if (category == ItemCategory.Weapon)
				return "Weapon";
			if (category == ItemCategory.Armor || category == ItemCategory.Accessory)
				return GameData.Type(row).ToString();
			return null;
		}

		// Takes count of the item away (the whole entry when none is left); the light form of what remains.
		static ItemData Take(Account account, InventoryData item, int count)
		{
			item.item_count -= count;
			if (item.item_count <= 0)
			{
				item.item_count = 0;
				account.Inventory.Remove(item);
			}
			return new ItemData { inven_sn = item.inven_sn, item_index = item.item_index, item_count = item.item_count };
		}

		// A box opened (appraised): one of the items of the group its SubGroup names, the one the account holds fewest of (the
		// lowest index first); one box goes.
		ResponseBase GetIteminBox(Session session, Req_GetIteminBox req)
		{
			Account account = Character(session);
			InventoryData box = account == null ? null : Held(account, req.inven_sn, req.item_index);
			JsonNode row = box == null ? null : data.Item(box.item_index);
			List<int> contents = GameData.Type(row) == ItemType.UPGRADEVARIABLE
				? data.ItemsOfGroup((string)row["SubGroup"]).Select(i => GameData.Int(i, "Index")).OrderBy(i => i).ToList() : new List<int>();
			if (contents.Count == 0)
				return Refuse();

			int got = contents.OrderBy(i => account.Inventory.Where(x => x.item_index == i).Sum(x => x.item_count)).First();
			Res_GetIteminBox res = new Res_GetIteminBox();
			res.remain_item = Take(account, box, 1);
			res.get_item = Give(account, got, 1);
			res.remain_gold = account.Gold;
			return res;
		}

		// Gives count of an item: onto the entry of that index when it stacks, else a new entry; the entry with get_item_count set.
		InventoryData Give(Account account, int index, int count)
		{
			JsonNode row = data.Item(index);
			InventoryData item = GameData.Int(row, "MaxCount") > 1 ? account.Inventory.Find(x => x.item_index == index) : null;
			if (item == null)
				item = account.AddItem(index, (int)GameData.Type(row), 0);
			item.item_count += count;
			item.get_item_count = count;
			return item;
		}

		ResponseBase ItemChange(Session session, Req_ItemChange req)
		{
			Account account = Character(session);
			InventoryData item = account == null ? null : Held(account, req.inven_sn, req.item_index);
			string slot = item == null ? null : EquipSlot(data.Item(item.item_index));
			if (slot == null)
				return Refuse();

			foreach (InventoryData other in account.Inventory)
			{
				if (other.item_state == 1 && EquipSlot(data.Item(other.item_index)) == slot)
					other.item_state = 0;
			}
			item.item_state = 1;

			Res_ItemChange res = new Res_ItemChange();
			res.inven_sn = item.inven_sn;
			return res;
		}

		ResponseBase ItemLock(Session session, Req_ItemLock req)
		{
			Account account = Character(session);
			InventoryData item = account == null ? null : account.Inventory.Find(x => x.inven_sn == req.inven_sn);
			if (item == null)
				return Refuse();

			item.is_lock = req.islock;
			return new Res_ItemLock();
		}

		// Sells what is held, unlocked and not worn, at the data's SellPrice each.
		ResponseBase ItemSell(Session session, Req_ItemSell req)
		{
			Account account = Character(session);
			if (account == null || req.items == null || req.items.Count == 0)
				return Refuse();

			long sum = 0;
			foreach (ItemData sold in req.items)
			{
				InventoryData item = Held(account, sold.inven_sn, sold.item_index);
				JsonNode row = data.Item(sold.item_index);
				if (item == null || item.is_lock || item.item_state == 1 || sold.item_count <= 0 || sold.item_count > item.item_count
					|| row == null || (string)row["SellType"] == "None")
					return Refuse();
				sum += (long)GameData.Int(row, "SellPrice") * sold.item_count;
			}

			Res_ItemSell res = new Res_ItemSell();
			res.remain_item = new List<ItemData>();
			foreach (ItemData sold in req.items)
				res.remain_item.Add(Take(account, Held(account, sold.inven_sn, sold.item_index), sold.item_count));
			account.Gold += (int)sum;
			res.remain_gold = account.Gold;
			return res;
		}

		// Breaks down what is held, unlocked, not worn and can be (Disassemble 1): pays the DisassemblePrice sum in gold
		// and gives DisassembleRewardAmount of the DisassembleRewardIndex item for each one.
		ResponseBase DisAssembleItem(Session session, Req_DisAssembleItem req)
		{
			Account account = Character(session);
			if (account == null || req.items == null || req.items.Count == 0)
				return Refuse();

			int price = 0;
			foreach (ItemData broken in req.items)
			{
				InventoryData item = Held(account, broken.inven_sn, broken.item_index);
				JsonNode row = data.Item(broken.item_index);
				if (item == null || item.is_lock || item.item_state == 1 || GameData.Int(row, "Disassemble") != 1
					|| data.Item(GameData.Int(row, "DisassembleRewardIndex")) == null)
					return Refuse();
				price += GameData.Int(row, "DisassemblePrice") * item.item_count;
			}
			if (account.Gold < price)
				return Refuse();

			Res_DisAssembleItem res = new Res_DisAssembleItem();
			res.items_get = new List<InventoryData>();
			res.items_remove = new List<ItemData>();
			Dictionary<int, int> rewards = new Dictionary<int, int>();
			foreach (ItemData broken in req.items)
			{
				InventoryData item = Held(account, broken.inven_sn, broken.item_index);
				JsonNode row = data.Item(item.item_index);
				int reward = GameData.Int(row, "DisassembleRewardIndex");
				int amount;
				rewards.TryGetValue(reward, out amount);
				rewards[reward] = amount + GameData.Int(row, "DisassembleRewardAmount") * item.item_count;
				res.items_remove.Add(Take(account, item, item.item_count));
			}
			foreach (KeyValuePair<int, int> reward in rewards)
				res.items_get.Add(Give(account, reward.Key, reward.Value));
			account.Gold -= price;
			res.remain_gold = account.Gold;
			return res;
		}

		// Uses EXP items (type SKILLEXPUPITEM): the character gains UpgradeExp for each one.
		ResponseBase ItemUpgradeExp(Session session, Req_ItemUpgradeExp req)
		{
			Account account = Character(session);
			if (account == null || req.use_item == null || req.use_item.Count == 0)
				return Refuse();

			foreach (ItemData used in req.use_item)
			{
				InventoryData item = Held(account, used.inven_sn, used.item_index);
				if (item == null || GameData.Type(data.Item(used.item_index)) != ItemType.SKILLEXPUPITEM || used.item_count <= 0 || used.item_count > item.item_count)
					return Refuse();
			}

			Res_ItemUpgradeExp res = new Res_ItemUpgradeExp();
			res.result_item = new List<ItemData>();
			foreach (ItemData used in req.use_item)
			{
				account.Exp += (long)GameData.Int(data.Item(used.item_index), "UpgradeExp") * used.item_count;
				res.result_item.Add(Take(account, Held(account, used.inven_sn, used.item_index), used.item_count));
			}
			res.remain_exp = account.Exp;
			return res;
		}

		// One more step of SystemData_InventorySlot: the step the account is on names the gold or gem price of going past it.
		ResponseBase SetInventorySlot(Session session, Req_SetInventorySlot req)
		{
			Account account = Character(session);
			JsonNode slot = data.Slot("SystemData_InventorySlot", req.inven_index);
			if (account == null || req.inven_index != account.InvenIndex || slot == null || data.Slot("SystemData_InventorySlot", req.inven_index + 1) == null)
				return Refuse();

			if (req.buy_type == TradeType.Gold)
			{
				int price = GameData.Int(slot, "GoldPrice");
				if (account.Gold < price)
					return Refuse();
				account.Gold -= price;
			}
			else if (req.buy_type == TradeType.Gem)
			{
				int price = GameData.Int(slot, "GemPrice");
				if (account.Gem < price)
					return Refuse();
				account.Gem -= price;
			}
			else
				return Refuse();
			account.InvenIndex = req.inven_index + 1;

			Res_SetInventorySlot res = new Res_SetInventorySlot();
			res.inven_index = account.InvenIndex;
			res.remain_gold = account.Gold;
			res.remain_gem = account.Gem;
			return res;
		}
	}
}
