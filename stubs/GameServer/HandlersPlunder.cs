// Stand-in for the game's server: plunder (finding another player's building, plundering or retaking it, the loot, the taunt).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using BMNet;

namespace GameServer
{
	public partial class Handlers
	{
		// A building's states (ExpeditionInfo.expedition_status): running for its owner, fought over, taken by an invader.
		const int Owned = 0, Fought = 1, Plundered = 2;

		// Looks for other players' buildings of a kind to plunder: the search costs the plunder price of the character's own
		// building of that kind and ends its time shield. A building is found while it has made something, has no shield
		// and no one else plunders it; with it comes what it has made.
		ResponseBase GetPlunderTarget(Session session, Req_GetPlunderTarget req)
		{
			Account account = Character(session);
			DateTime now = Account.Clock();
			EndLeftFights(now);
			ExpeditionInfo own = account == null ? null : Building(account, req.expedition_index, now);
			JsonNode row = own == null ? null : data.Expedition(own.expedition_index, own.expedition_level);
			if (row == null || account.PlunderTargets.ContainsKey(req.expedition_index)
				|| account.Gold < GameData.Int(row, "PlunderGold") || account.Bone < GameData.Int(row, "PlunderBone"))
				return Refuse();

			account.Pay(TradeType.GOLD, GameData.Int(row, "PlunderGold"));
			account.Pay(TradeType.BONE, GameData.Int(row, "PlunderBone"));
			account.ShieldEnds.Remove(req.expedition_index);

			Res_GetPlunderTarget res = new Res_GetPlunderTarget();
			res.target_list = new List<PlunderTarget>();
			foreach (Account other in accounts.Values)
			{
				ExpeditionInfo building = other == account || !other.HasCharacter ? null : Building(other, req.expedition_index, now);
				int made = building == null ? 0 : Made(building);
				if (building != null && building.expedition_status == Owned && building.shield_remain_sec == 0 && made > 0)
					res.target_list.Add(Target(other, building, made));
			}
			res.expedition = Building(account, req.expedition_index, now);
			res.remain_gold = account.Gold;
			res.remain_bone = account.Bone;
			return res;
		}

		// Starts a plunder of the target's building (it is fought over from now), or the retake of the character's own
		// building from its invader; the fight is the game scene's.
		ResponseBase PlunderCreate(Session session, Req_PlunderCreate req)
		{
			Account account = Character(session);
			Account target = accounts.Values.FirstOrDefault(a => a.HasCharacter && a.CharacterSn == req.target_character_sn);
			DateTime now = Account.Clock();
			EndLeftFights(now);
			// the friends summoned, who can't be summoned again for a day
			List<Friend> summoned = account == null ? null : account.Summonable(req.friends, now);
			if (account == null || target == null || target == account || summoned == null)
				return Refuse();
			// a new fight: the one the character left before it ended without a result
			if (account.Fighting != 0)
				Fail(account);

			if (req.is_retake)
			{
				ExpeditionInfo own = Building(account, req.expedition_index, now);
				long invader;
				if (own == null || own.expedition_status != Plundered || !account.Invaders.TryGetValue(req.expedition_index, out invader) || invader != target.CharacterSn)
					return Refuse();
			}
			else
			{
				ExpeditionInfo building = Building(target, req.expedition_index, now);
				if (building == null || building.expedition_status != Owned || building.shield_remain_sec > 0 || Made(building) == 0
					|| account.PlunderTargets.ContainsKey(req.expedition_index))
					return Refuse();

				int loot = Made(building);
				building.expedition_status = Fought;
				building.plunder_name = account.CharacterName;
				target.Invaders[req.expedition_index] = account.CharacterSn;
				target.Taken[req.expedition_index] = loot;
				account.PlunderTargets[req.expedition_index] = target.CharacterSn;
				account.PlunderLoots[req.expedition_index] = loot;
			}
			account.Fighting = req.expedition_index;
			account.Retaking = req.is_retake;
			account.FightEnds = now.AddSeconds(GameData.Int(data.Quest(req.expedition_index, 1), "LimitTime"));
			foreach (Friend friend in summoned)
				friend.SummonDate = now.AddDays(1);

			Res_PlunderCreate res = new Res_PlunderCreate();
			res.expedition_index = req.expedition_index;
			res.eco_buff_remain_sec = account.CurrentBuffs(now).Where(b => b.type == EcoBuffType).Select(b => b.remain_sec).FirstOrDefault();
			// the building's seal stone, and its defenders: copies of the other player, one per shield of the stone
			res.object_data = new List<SpawnObjectData> { new SpawnObjectData { uid = "S1", spawner_type = SpawnerType.Object, index = SealStone } };
			res.comrade_data = new List<SpawnComradeData>();
			for (int i = 1; i <= Defenders; i++)
				res.comrade_data.Add(new SpawnComradeData { uid = "D" + i, spawner_type = SpawnerType.Corrupt, comrade_data = Copy(target) });
			// and the friends' copies, who fight beside the player
			res.comrade_data.AddRange(Companions(summoned));
			return res;
		}

		// The seal stone's monster row, and the defenders that shield it.
		const int SealStone = 900001, Defenders = 3;

		// A copy of a player that fights in a plunder: what it wears, each armour slot it leaves bare filled with the data's
		// first item of that slot (a copy wears all of them).
		OtherCharacterData Copy(Account other)
		{
			OtherCharacterData copy = OtherCharacter(other);
			foreach (ItemType slot in new[] { ItemType.HEAD, ItemType.TOP, ItemType.BOTTOM, ItemType.GLOVES, ItemType.BOOTS })
			{
				int first = data.FirstArmour(slot);
				if (first != 0 && !copy.wear_item.Any(i => GameData.Type(data.Item(i.item_index)) == slot))
					copy.wear_item.Add(new InventoryData { item_index = first, item_count = 1, item_state = 1,
						items_skill = new List<SkillData>(), items_socket = new List<SocketData>() });
			}
			return copy;
		}

		// The eco buff (CharacterBuff.type) a plunder's answer tells the time of.
		const int EcoBuffType = 101;

		// A won fight: a plunder holds the building until its run ends (its loot is collected then); a retake gives the
		// building back to its owner, and the invader leaves empty-handed.
		ResponseBase PlunderSuccess(Session session, Req_PlunderSuccess req)
		{
			Account account = Character(session);
			DateTime now = Account.Clock();
			int index = account == null ? 0 : account.Fighting;
			if (index == 0)
				return Refuse();

			Res_PlunderSuccess res = new Res_PlunderSuccess();
			res.achieve_update_datas = new List<MyAchievementData>();
			res.expedition_index = index;
			if (account.Retaking)
			{
				ExpeditionInfo own = Building(account, index, now);
				Account invader = Invader(account, index);
				if (invader != null)
					invader.EndPlunder(index);
				account.Invaders.Remove(index);
				account.Taken.Remove(index);
				own.expedition_status = Owned;
				own.plunder_name = string.Empty;
				res.expedition_level = own.expedition_level;
				res.defender_character_name = invader == null ? string.Empty : invader.CharacterName;
			}
			else
			{
				Account target = Target(account, index);
				ExpeditionInfo building = Building(target, index, now);
				building.expedition_status = Plundered;
				account.PlunderEnds[index] = now.AddSeconds(building.remain_sec);
				// the building's run is held to its end: its whole output is the loot, as the plunder screen counts it
				account.PlunderLoots[index] = target.Taken[index] = GameData.Int(data.Expedition(index, building.expedition_level), "RewardAmount");
				res.expedition_level = building.expedition_level;
				res.defender_character_name = target.CharacterName;
				res.isplunder = true;
			}
			res.remain_count = RemainCount(account, index);
			// what the player holds of that resource after the win, which the popup counts up to (a refinery's item with it)
			JsonNode row = data.Expedition(index, res.expedition_level);
			if (GameData.ExpeditionTypeOf(row) == ExpeditionType.REFINERY)
			{
				int item = GameData.Int(row, "RewardIndex");
				res.get_item = account.Inventory.FirstOrDefault(i => i.item_index == item) ?? new InventoryData { item_index = item };
				res.get_count = Count(account, item);
			}
			else
				res.get_count = res.remain_count;
			account.Fighting = 0;
			return res;
		}

		// The attacker collects the loot of a held building once its run has ended.
		ResponseBase PlunderAttackerEnd(Session session, Req_PlunderAttackerEnd req)
		{
			Account account = Character(session);
			DateTime end;
			if (account == null || !account.PlunderEnds.TryGetValue(req.expedition_index, out end) || end > Account.Clock())
				return Refuse();

			Account target = Target(account, req.expedition_index);
			int level = target == null ? 1 : target.Building(req.expedition_index).expedition_level;
			Res_PlunderAttackerEnd res = new Res_PlunderAttackerEnd();
			res.expedition_index = req.expedition_index;
			res.expedition_level = level;
			res.get_item = Output(account, data.Expedition(req.expedition_index, level), account.PlunderLoots[req.expedition_index]);
			res.remain_count = RemainCount(account, req.expedition_index);
			account.EndPlunder(req.expedition_index);
			return res;
		}

		// A lost fight: a plunder ends empty-handed and the building runs for its owner again; a lost retake leaves the
		// building with its invader.
		ResponseBase PlunderFail(Session session, Req_PlunderFail req)
		{
			Account account = Character(session);
			if (account == null || account.Fighting == 0)
				return Refuse();

			Fail(account);
			Res_PlunderFail res = new Res_PlunderFail();
			res.achieve_update_datas = new List<MyAchievementData>();
			return res;
		}

		// The character's fight is lost (as above).
		void Fail(Account account)
		{
			int index = account.Fighting;
			Account target = account.Retaking ? null : Target(account, index);
			if (target != null)
			{
				ExpeditionInfo building = target.Building(index);
				building.expedition_status = Owned;
				building.plunder_name = string.Empty;
				target.Invaders.Remove(index);
				target.Taken.Remove(index);
				account.EndPlunder(index);
			}
			account.Fighting = 0;
		}

		// A fight left without a result (the game quit during it) counts as lost once its time is past.
		void EndLeftFights(DateTime now)
		{
			foreach (Account account in accounts.Values)
			{
				if (account.Fighting != 0 && account.FightEnds <= now)
					Fail(account);
			}
		}

		// The owner of a plundered building, once its run has ended, has it back: the invader is gone, and the building's
		// run, ended, is collected as any other (what the invader took is kept off it).
		ResponseBase PlunderDefenderEnd(Session session, Req_PlunderDefenderEnd req)
		{
			Account account = Character(session);
			DateTime now = Account.Clock();
			ExpeditionInfo own = account == null ? null : Building(account, req.expedition_index, now);
			if (own == null || own.expedition_status != Plundered || own.remain_sec > 0)
				return Refuse();

			account.Invaders.Remove(req.expedition_index);
			own.expedition_status = Owned;
			own.plunder_name = string.Empty;

			Res_PlunderDefenderEnd res = new Res_PlunderDefenderEnd();
			res.expedition = own;
			return res;
		}

		// Who holds (or fights for) the character's building, with the taunt they left.
		ResponseBase PlunderTaskInfo(Session session, Req_PlunderTaskInfo req)
		{
			Account account = Character(session);
			DateTime now = Account.Clock();
			EndLeftFights(now);
			ExpeditionInfo own = account == null ? null : Building(account, req.expedition_index, now);
			Account invader = own == null ? null : Invader(account, req.expedition_index);
			if (invader == null)
				return Refuse();

			Res_PlunderTaskInfo res = new Res_PlunderTaskInfo();
			res.plunder_data = Target(invader, own, account.Taken[req.expedition_index]);
			res.plunder_massage = invader.PlunderMessage;
			res.is_retake = account.Fighting == req.expedition_index && account.Retaking;
			return res;
		}

		// The taunt the character leaves the players it plunders.
		ResponseBase PlunderMessage(Session session, Req_PlunderMessage req)
		{
			Account account = Character(session);
			if (account == null)
				return Refuse();

			account.PlunderMessage = req.plunder_message;
			return new Res_PlunderMessage();
		}

		// The buildings the character plunders, with the time their runs have left (a won one's held run, which its owner
		// may have collected already).
		List<ExpeditionInfo> Plunders(Account account, DateTime now)
		{
			List<ExpeditionInfo> list = new List<ExpeditionInfo>();
			foreach (KeyValuePair<int, long> pair in account.PlunderTargets)
			{
				Account target = Target(account, pair.Key);
				ExpeditionInfo building = target == null ? null : Building(target, pair.Key, now);
				if (building == null)
					continue;
				DateTime end;
				bool won = account.PlunderEnds.TryGetValue(pair.Key, out end);
				list.Add(new ExpeditionInfo { expedition_index = pair.Key, expedition_level = building.expedition_level,
					expedition_status = won ? Plundered : Fought, plunder_name = target.CharacterName,
					remain_sec = won ? Math.Max(0, (int)(end - now).TotalSeconds) : building.remain_sec, total_sec = building.total_sec });
			}
			return list;
		}

		// What a building's run has made so far, of its level's output.
		int Made(ExpeditionInfo building)
		{
			JsonNode row = data.Expedition(building.expedition_index, building.expedition_level);
			return building.total_sec <= 0 ? 0 : (int)((long)GameData.Int(row, "RewardAmount") * (building.total_sec - building.remain_sec) / building.total_sec);
		}

		// Gives an amount of a building's output: gold for a mine, bone for a catacomb, its item for a refinery (that item).
		InventoryData Output(Account account, JsonNode row, int amount)
		{
			switch (GameData.ExpeditionTypeOf(row))
			{
			case ExpeditionType.MINE:
				account.Gold += amount;
				return null;
			case ExpeditionType.CATACOMB:
				account.Bone += amount;
				return null;
			default:
				List<InventoryData> came = GiveItem(account, GameData.Int(row, "RewardIndex"), amount);
				return came.Count > 0 ? came[0] : null;
			}
		}

		// The currency a plunder of that kind pays into, as it is now (gold for a mine, bone for a catacomb).
		int RemainCount(Account account, int index)
		{
			JsonNode row = data.Expedition(index, 1);
			return GameData.ExpeditionTypeOf(row) == ExpeditionType.CATACOMB ? account.Bone : account.Gold;
		}

		PlunderTarget Target(Account owner, ExpeditionInfo building, int product)
		{
			return new PlunderTarget { character_sn = owner.CharacterSn, character_name = owner.CharacterName, character_exp = owner.Exp,
				isLogin = false, expedition_index = building.expedition_index, expedition_level = building.expedition_level, total_product = product };
		}

		// The player whose building of that kind the character plunders, or null.
		Account Target(Account account, int index)
		{
			long sn;
			return account.PlunderTargets.TryGetValue(index, out sn) ? accounts.Values.FirstOrDefault(a => a.CharacterSn == sn) : null;
		}

		// The player who plunders the character's building of that kind, or null.
		Account Invader(Account account, int index)
		{
			long sn;
			return account.Invaders.TryGetValue(index, out sn) ? accounts.Values.FirstOrDefault(a => a.CharacterSn == sn) : null;
		}
	}
}
