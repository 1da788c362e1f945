// Stand-in for the game's server: the mailbox, the day's attendance and Lete gift mails, achievements and collection books.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using BMNet;

namespace GameServer
{
	public partial class Handlers
	{
		// The client's PostSendType of the attendance reward and of the Lete gift.
		const int PostLogin = 1;
		const int PostReturn = 2;

		// How long a mail waits in the box.
		static readonly TimeSpan MailLife = TimeSpan.FromDays(7);

		// The first login of a day: the attendance goes up a day, and that day's attendance reward and the new character's
		// Lete gift of that day are sent to the mailbox.
		bool FirstLoginOfDay(Account account)
		{
			if (!account.LoginToday())
				return false;
			SendDayMails(account);
			return true;
		}

		// The mails of the account's attendance day and (while the gift lasts) of its Lete gift day.
		void SendDayMails(Account account)
		{
			SendRewardMail(account, data.AttendanceDay(false, account.AttendCount), PostLogin, account.AttendCount);
			if (account.LeteCount <= Account.LeteGiftDays)
				SendRewardMail(account, data.AttendanceDay(true, account.LeteCount), PostReturn, account.LeteCount);
		}

		void SendRewardMail(Account account, JsonNode row, int type, int day)
		{
			if (row == null)
				return;
			PostData post = new PostData();
			post.post_type = type;
			post.day_count = day;
			post.target_character_name = string.Empty;
			RewardType reward = GameData.RewardTypeOf(row["RewardType"]);
			// An item is attached as itself; other rewards by their kind.
			post.attach_type = (int)(reward == RewardType.ITEM ? RewardType.EQUIPMENT : reward);
			post.attach_item_index = (int?)row["RewardIndex"] ?? 0;
			post.attach_item_count = (int?)row["RewardAmount"] ?? 0;
			account.SendMail(post, Account.Clock() + MailLife);
		}

		// The mails still in the box, with their time left.
		static List<PostData> Posts(Account account)
		{
			DateTime now = Account.Clock();
			account.Mails.RemoveAll(m => m.Expires <= now);
			return account.Mails.Select(m =>
			{
				m.Post.remain_sec = (int)(m.Expires - now).TotalSeconds;
				return m.Post;
			}).ToList();
		}

		ResponseBase PostList(Session session, Req_PostList req)
		{
			Account account = Character(session);
			if (account == null)
				return Refuse();

			Res_PostList res = new Res_PostList();
			res.post_list = Posts(account);
			return res;
		}

		// Receives one mail (post_sn) or all (post_sn 0): the attachments go into the account and the mails are deleted.
		ResponseBase PostAttachReceive(Session session, Req_PostAttachReceive req)
		{
			Account account = Character(session);
			if (account == null)
				return Refuse();
			List<PostData> posts = Posts(account);
			List<PostData> taken = req.post_sn == 0 ? posts : posts.Where(p => p.post_sn == req.post_sn).ToList();
			if (taken.Count == 0)
				return Refuse();

			Res_PostAttachReceive res = new Res_PostAttachReceive();
			res.item_list = new List<InventoryData>();
			foreach (PostData post in taken)
			{
				RewardType type = (RewardType)post.attach_type;
				InventoryData item = Grant(account, type == RewardType.EQUIPMENT ? RewardType.ITEM : type, post.attach_item_index, post.attach_item_count);
				if (item != null)
					res.item_list.Add(item);
				account.Mails.RemoveAll(m => m.Post.post_sn == post.post_sn);
			}
			res.post_list = Posts(account);
			res.remain_gem = account.Gem;
			res.remain_gold = account.Gold;
			res.remain_bone = account.Bone;
			res.remain_mileage = account.Mileage;
			return res;
		}

		// Gives a reward to the account. An item (a currency item adds to that currency) comes back as the inventory entry
		// the client shows and adds, with the count got; other rewards (gold, bone, gem, exp) come back as null.
		InventoryData Grant(Account account, RewardType type, int index, int amount)
		{
			switch (type)
			{
			case RewardType.ITEM:
				JsonNode row = data.Item(index);
				if (row == null || amount <= 0)
					return null;
				return GameData.Category(row) == ItemCategory.CURRENCY ? GiveItem(account, index, amount)[0] : Give(account, index, amount);
			case RewardType.money:
			case RewardType.MINING:
				account.Gold += amount;
				break;
			case RewardType.CATACOMB:
				account.Bone += amount;
				break;
			case RewardType.PORTAL_RUIN:
				account.Gem += amount;
				break;
			case RewardType.EXP:
				account.Exp += amount;
				break;
			}
			return null;
		}

		// A currency item, by its name: gold, gem, bone or mileage.
		static void AddCurrency(Account account, string name, int amount)
		{
			switch ((name ?? string.Empty).ToUpperInvariant())
			{
			case "GOLD": account.Gold += amount; break;
			case "GEM": account.Gem += amount; break;
			case "BONE": account.Bone += amount; break;
			case "MILEAGE": account.Mileage += amount; break;
			}
		}

		// The account's achievements: every achievement of the data, at grade 1 with no count until it moves.
		List<MyAchievementData> AchievementList(Account account)
		{
			foreach (int index in data.Achievements().Keys)
			{
				if (!account.Achievements.Any(a => a.index == index))
					account.Achievements.Add(new MyAchievementData { index = index, grade = 1, count = 0 });
			}
			return account.Achievements;
		}

		// Keeps the counts the client moved on, at the grade the account is on; a count never goes back.
		ResponseBase UpdateAchieve(Session session, Req_UpdateAchieve req)
		{
			Account account = Character(session);
			if (account == null)
				return Refuse();

			Res_UpdateAchieve res = new Res_UpdateAchieve();
			res.achieves = UpdateAchievements(account, req.update_datas);
			return res;
		}

		// Counts the achievements' progress the client sends (of their current grade); the account's list.
		List<MyAchievementData> UpdateAchievements(Account account, List<AchievementUpdateData> updates)
		{
			List<MyAchievementData> list = AchievementList(account);
			foreach (AchievementUpdateData update in updates ?? new List<AchievementUpdateData>())
			{
				MyAchievementData mine = list.FirstOrDefault(a => a.index == update.index);
				if (mine != null && mine.grade == update.grade)
					mine.count = Math.Max(mine.count, update.count);
			}
			return list;
		}

		// The reward of a completed grade not yet taken: the grade's reward is granted and the achievement goes to the next grade.
		ResponseBase GetAchieveReward(Session session, Req_GetAchieveReward req)
		{
			Account account = Character(session);
			if (account == null || req.achieve_data == null)
				return Refuse();

			List<JsonNode> grades;
			MyAchievementData mine = AchievementList(account).FirstOrDefault(a => a.index == req.achieve_data.index);
			if (mine == null || mine.grade != req.achieve_data.grade || !data.Achievements().TryGetValue(mine.index, out grades) || mine.grade > grades.Count)
				return Refuse();
			JsonNode row = grades[mine.grade - 1];
			if (mine.count < ((int?)row["SubjectCount"] ?? 0))
				return Refuse();

			mine.grade++;
			Res_GetAchieveReward res = new Res_GetAchieveReward();
			res.item = Grant(account, GameData.RewardTypeOf(row["RewardType"]), (int?)row["RewardIndex"] ?? 0, (int?)row["RewardAmount"] ?? 0);
			res.remain_gem = account.Gem;
			res.remain_gold = account.Gold;
			res.remain_bone = account.Bone;
			return res;
		}

		ResponseBase CollectionList(Session session, Req_CollectionList req)
		{
			Account account = Character(session);
			if (account == null)
				return Refuse();

			Res_CollectionList res = new Res_CollectionList();
			res.weapon_data = account.Collections.Where(c => c.collect_type == 0).ToList();
			res.armor_data = account.Collections.Where(c => c.collect_type == 1).ToList();
			res.accessory_data = account.Collections.Where(c => c.collect_type == 2).ToList();
			return res;
		}

		// A book's grade reward: the grade follows the last one taken, and the account holds every item the book collects.
		// The books' data carries no gem or buff reward, so the answer keeps the gem and gives no buff.
		ResponseBase CollectionSuccess(Session session, Req_CollectionSuccess req)
		{
			Account account = Character(session);
			if (account == null)
				return Refuse();

			JsonNode book = data.Collection(req.collection_index, req.collection_grade);
			CollectionData taken = account.Collections.FirstOrDefault(c => c.collect_type == req.collection_type && c.collect_index == req.collection_index);
			if (book == null || (int)GameData.Category(book) != req.collection_type + 1 || (taken == null ? 0 : taken.collect_grade) != req.collection_grade - 1 || !Collected(account, book))
				return Refuse();

			if (taken == null)
				account.Collections.Add(taken = new CollectionData { collect_type = req.collection_type, collect_index = req.collection_index });
			taken.collect_grade = req.collection_grade;

			Res_CollectionSuccess res = new Res_CollectionSuccess();
			res.remain_gem = account.Gem;
			res.get_character_buff = new CharacterBuff();
			return res;
		}

		// A book is collected when the account holds, for each of its item groups, an item of the group of at least its InfoGrade.
		bool Collected(Account account, JsonNode book)
		{
			int grade = (int?)book["InfoGrade"] ?? 0;
			foreach (JsonNode group in book["CollectItemGroup"] as JsonArray ?? new JsonArray())
			{
				HashSet<int> items = new HashSet<int>(data.ItemsOfGroup((string)group).Where(i => ((int?)i["Grade"] ?? 0) >= grade).Select(i => (int?)i["Index"] ?? 0));
				if (!account.Inventory.Any(i => items.Contains(i.item_index)))
					return false;
			}
			return true;
		}
	}
}
