// Stand-in for the game's server: the time crack list: cracks opened (for their offering or gem) and shared with the opener's friends, joined (for bone) and removed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using BMNet;

namespace GameServer
{
	public partial class Handlers
	{
		// How long an opened crack stays open, and how many of the opener's friends can join it.
		const int CrackOpenSeconds = 3600;
		const int CrackMembers = 2;

		static string CrackKey(CrackData crack)
		{
			return crack.crack_index + "/" + crack.master_character_name;
		}

		// The account's crack list, its cracks' remaining seconds counted to now; the closed ones are gone.
		static List<CrackData> Cracks(Account account)
		{
			DateTime now = Account.Clock();
			foreach (CrackData crack in account.Cracks.ToList())
			{
				DateTime end;
				if (!account.CrackEnds.TryGetValue(CrackKey(crack), out end) || end <= now)
				{
					account.Cracks.Remove(crack);
					account.CrackEnds.Remove(CrackKey(crack));
				}
				else
					crack.play_end_sec = (int)(end - now).TotalSeconds;
			}
			return account.Cracks;
		}

		static void AddCrack(Account account, CrackData crack, DateTime end)
		{
			account.Cracks.RemoveAll(c => CrackKey(c) == CrackKey(crack));
			account.Cracks.Add(crack);
			account.CrackEnds[CrackKey(crack)] = end;
		}

		// The account's own open crack of that index, or null.
		static CrackData OwnCrack(Account account, int index)
		{
			return Cracks(account).Find(c => c.crack_index == index && c.status_type == CrackStatusType.MY);
		}

		// Opens a crack for its offering items (or its gem): the account's own crack, shared with each of its friends. A list
		// holds one crack of an index: a friend's shared one is removed before opening one's own, and isn't shared again.
		ResponseBase CrackOpen(Session session, Req_CrackOpen req)
		{
			Account account = Character(session);
			JsonNode row = data.Crack(req.crack_index);
			if (account == null || row == null || Cracks(account).Any(c => c.crack_index == req.crack_index))
				return Refuse();
			int offering = GameData.Int(row, "OfferingIndex");
			int amount = GameData.Int(row, "OfferingAmount");
			if (req.is_gem)
			{
				if (!account.Pay(TradeType.GEM, GameData.Int(row, "SummonGem")))
					return Refuse();
			}
			else
			{
				if (account.Inventory.Where(i => i.item_index == offering).Sum(i => i.item_count) < amount)
					return Refuse();
				for (int i = 0; i < amount; i++)
					SpendItem(account, offering);
			}

			DateTime end = Account.Clock().AddSeconds(CrackOpenSeconds);
			AddCrack(account, new CrackData { crack_index = req.crack_index, status_type = CrackStatusType.MY,
				master_character_name = account.CharacterName, add_member_count = CrackMembers }, end);
			foreach (Friend friend in account.Friends)
			{
				Account other = CharacterBySn(friend.CharacterSn);
				if (other != null && !Cracks(other).Any(c => c.crack_index == req.crack_index))
					AddCrack(other, new CrackData { crack_index = req.crack_index, status_type = CrackStatusType.FRIEND,
						master_character_name = account.CharacterName, add_member_count = CrackMembers }, end);
			}

			Res_CrackOpen res = new Res_CrackOpen();
			res.cracks_data = Cracks(account);
			res.item_data = new ItemData { item_index = offering, item_count = account.Inventory.Where(i => i.item_index == offering).Sum(i => i.item_count) };
			InventoryData held = account.Inventory.FirstOrDefault(i => i.item_index == offering);
			if (held != null)
				res.item_data.inven_sn = held.inven_sn;
			res.remain_gem = account.Gem;
			return res;
		}

		// Joins a friend's shared crack for its bone: one place of the opener's crack is taken, and the crack becomes one the
		// account plays until the opener's crack closes.
		ResponseBase CrackJoin(Session session, Req_CrackJoin req)
		{
			Account account = Character(session);
			JsonNode row = data.Crack(req.crack_index);
			CrackData shared = account == null ? null : Cracks(account).Find(c => c.crack_index == req.crack_index && c.status_type == CrackStatusType.FRIEND);
			Account master = shared == null ? null : accounts.Values.FirstOrDefault(a => a.HasCharacter && a.CharacterName == shared.master_character_name);
			CrackData open = master == null ? null : OwnCrack(master, req.crack_index);
			if (row == null || open == null || open.add_member_count <= 0 || OwnCrack(account, req.crack_index) != null
				|| !account.Pay(TradeType.BONE, GameData.Int(row, "JoinBone")))
				return Refuse();
			open.add_member_count--;
			DateTime end = master.CrackEnds[CrackKey(open)];
			foreach (Friend friend in master.Friends)
			{
				Account other = CharacterBySn(friend.CharacterSn);
				CrackData copy = other == null ? null : Cracks(other).Find(c => CrackKey(c) == CrackKey(open) && c.status_type == CrackStatusType.FRIEND);
				if (copy != null)
					copy.add_member_count = open.add_member_count;
			}
			account.Cracks.Remove(shared);
			account.CrackEnds.Remove(CrackKey(shared));
			AddCrack(account, new CrackData { crack_index = req.crack_index, status_type = CrackStatusType.MY,
				master_character_name = account.CharacterName, add_member_count = 0 }, end);

			Res_CrackJoin res = new Res_CrackJoin();
			res.cracks_data = Cracks(account);
			res.remain_bone = account.Bone;
			return res;
		}

		// Removes a friend's crack shared with the account from its list.
		ResponseBase CrackShareDel(Session session, Req_CrackShareDel req)
		{
			Account account = Character(session);
			CrackData shared = account == null ? null : Cracks(account).Find(c => c.crack_index == req.crack_index && c.status_type == CrackStatusType.FRIEND);
			if (shared == null)
				return Refuse();
			account.Cracks.Remove(shared);
			account.CrackEnds.Remove(CrackKey(shared));

			Res_CrackShareDel res = new Res_CrackShareDel();
			res.cracks_data = Cracks(account);
			return res;
		}
	}
}
