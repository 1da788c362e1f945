// Stand-in for the game's server: the camp buildings' requests (collect, upgrade, time shield, the temple's and the gate of eco's buffs).
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using BMNet;

namespace GameServer
{
	public partial class Handlers
	{
		// The first and last time shield items.
		const int FirstShield = 96020, LastShield = 96023;
		// What each eco buff bought after the first costs more than the one before (the gate's gem price grows so).
		const int EcoBuyStep = 40;

		// Collects a finished run: the mine pays its gold, the catacomb its bone, the refinery its item, the temple and
		// the gate of eco their buff, each as the building's level in the data says (less what an invader took of the
		// run); then the next run starts.
		ResponseBase ExpeditionEnd(Session session, Req_ExpeditionEnd req)
		{
			Account account = Character(session);
			DateTime now = Account.Clock();
			ExpeditionInfo building = account == null ? null : Building(account, req.index, now);
			JsonNode row = building == null ? null : data.Expedition(building.expedition_index, building.expedition_level);
			if (row == null || building.remain_sec > 0 || building.expedition_status != Owned)
				return Refuse();

			Res_ExpeditionEnd res = new Res_ExpeditionEnd();
			int taken;
			account.Taken.TryGetValue(req.index, out taken);
			account.Taken.Remove(req.index);
			int amount = Math.Max(0, GameData.Int(row, "RewardAmount") - taken);
			switch (GameData.ExpeditionTypeOf(row))
			{
			case ExpeditionType.MINE:
				account.Gold += amount;
				break;
			case ExpeditionType.CATACOMB:
				account.Bone += amount;
				break;
			case ExpeditionType.REFINERY:
				List<InventoryData> came = GiveItem(account, GameData.Int(row, "RewardIndex"), amount);
				res.get_item = came.Count > 0 ? came[0] : new InventoryData { item_index = GameData.Int(row, "RewardIndex") };
				break;
			case ExpeditionType.GateOfEco:
				account.EcoBuys = 0;
				res.get_buff = Buff(account, GameData.Int(row, "BuffType"), now);
				break;
			default:
				res.get_buff = Buff(account, GameData.Int(row, "BuffType"), now);
				break;
			}
			account.StartRun(building, GameData.Int(row, "PlayTime"), now);
			res.task = building;
			res.remain_gold = account.Gold;
			res.remain_bone = account.Bone;
			return res;
		}

		// Raises a building a level: pays the level's price in gold or gem; the next level needs its character level.
		// The run goes on with the new level's time and output.
		ResponseBase ExpeditionUpgrade(Session session, Req_ExpeditionUpgrade req)
		{
			Account account = Character(session);
			DateTime now = Account.Clock();
			ExpeditionInfo building = account == null ? null : Building(account, req.expedition_index, now);
			JsonNode row = building == null ? null : data.Expedition(building.expedition_index, building.expedition_level);
			JsonNode next = building == null ? null : data.Expedition(building.expedition_index, building.expedition_level + 1);
			TradeType pay = (TradeType)req.pay_type;
			if (row == null || next == null || GameData.Int(row, "UpgradeGold") == 0 || data.Level(account.Exp) < GameData.Int(next, "RequireLevel")
				|| (pay != TradeType.GOLD && pay != TradeType.GEM)
				|| !account.Pay(pay, GameData.Int(row, pay == TradeType.GOLD ? "UpgradeGold" : "UpgradeGem")))
				return Refuse();

			building.expedition_level++;
			building.total_sec = GameData.Int(next, "PlayTime");
			Res_ExpeditionUpgrade res = new Res_ExpeditionUpgrade();
			res.task = Building(account, req.expedition_index, now);
			res.remain_gold = account.Gold;
			res.remain_gem = account.Gem;
			res.remain_bone = account.Bone;
			return res;
		}

		// A time shield on a building: uses one of the account's shield items, or pays its gem price; the building
		// can't be plundered until it ends (its hours from the item's row, added to a shield still up).
		ResponseBase PlunderShield(Session session, Req_PlunderShield req)
		{
			Account account = Character(session);
			DateTime now = Account.Clock();
			ExpeditionInfo building = account == null ? null : Building(account, req.expedition_index, now);
			JsonNode item = req.item_index >= FirstShield && req.item_index <= LastShield ? data.Item(req.item_index) : null;
			if (building == null || item == null)
				return Refuse();

			InventoryData owned = account.Inventory.Find(i => i.item_index == req.item_index && i.item_count > 0);
			if (owned != null)
			{
				if (--owned.item_count == 0)
					account.Inventory.Remove(owned);
			}
			else if (!account.Pay(TradeType.GEM, GameData.Int(item, "BuyPrice")))
			{
				return Refuse();
			}
			DateTime from = building.shield_remain_sec > 0 ? now.AddSeconds(building.shield_remain_sec) : now;
			account.ShieldEnds[building.expedition_index] = from.AddHours(GameData.Int(item, "ShieldHours"));

			Res_PlunderShield res = new Res_PlunderShield();
			res.expedition = Building(account, req.expedition_index, now);
			res.remain_gem = account.Gem;
			return res;
		}

		// The temple's blessing for watching an ad, while the temple runs: its level's buff, as collecting gives it.
		ResponseBase TempleBuffAD(Session session, Req_TempleBuffAD req)
		{
			Account account = Character(session);
			DateTime now = Account.Clock();
			ExpeditionInfo temple = account == null ? null : BuildingOf(account, ExpeditionType.TEMPLE, now);
			if (temple == null || temple.remain_sec <= 0)
				return Refuse();

			Res_TempleBuffAD res = new Res_TempleBuffAD();
			res.character_buff = Buff(account, GameData.Int(data.Expedition(temple.expedition_index, temple.expedition_level), "BuffType"), now);
			res.task = temple;
			return res;
		}

		// The gate of eco's buff bought with gem before its run ends: its level's gem price, more for each bought since
		// it last ended.
		ResponseBase EcoBuffBuy(Session session, Req_EcoBuffBuy req)
		{
			Account account = Character(session);
			DateTime now = Account.Clock();
			ExpeditionInfo gate = account == null ? null : BuildingOf(account, ExpeditionType.GateOfEco, now);
			JsonNode row = gate == null ? null : data.Expedition(gate.expedition_index, gate.expedition_level);
			int bought = account == null ? 0 : account.EcoBuys;
			int price = GameData.Int(row, "UpgradeGem") + (bought > 0 ? EcoBuyStep * (2 * bought - 1) : 0);
			if (row == null || gate.remain_sec <= 0 || !account.Pay(TradeType.GEM, price))
				return Refuse();

			account.EcoBuys++;
			Res_EcoBuffBuy res = new Res_EcoBuffBuy();
			res.character_buff = Buff(account, GameData.Int(row, "BuffType"), now);
			res.remain_gem = account.Gem;
			res.eco_expedition = account.EcoBuys;
			return res;
		}

		// An account's building of that index with its time left as of now, or null.
		static ExpeditionInfo Building(Account account, int index, DateTime now)
		{
			account.RunExpeditions(now);
			return account.Building(index);
		}

		// An account's building of that kind, or null.
		ExpeditionInfo BuildingOf(Account account, ExpeditionType type, DateTime now)
		{
			foreach (ExpeditionInfo building in account.RunExpeditions(now))
			{
				if (GameData.ExpeditionTypeOf(data.Expedition(building.expedition_index, building.expedition_level)) == type)
					return building;
			}
			return null;
		}

		// Gives a buff for as long as the data keeps it.
		CharacterBuff Buff(Account account, int type, DateTime now)
		{
			return account.GiveBuff(type, data.BuffTime(type), now);
		}
	}
}
