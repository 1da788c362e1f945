// Stand-in for the game's server: friends (recommend, search, request, answer, list, remove, profile, summon limit reset).
using System;
using System.Collections.Generic;
using System.Linq;
using BMNet;

namespace GameServer
{
	public partial class Handlers
	{
		// The item whose gem price a summon limit reset pays.
		const int SummonResetItem = 96007;
		// How many other players a recommendation lists.
		const int RecommendCount = 10;

		// The accounts logged in since the server started (a friend's "online" mark).
		readonly HashSet<string> online = new HashSet<string>();

		// The account whose character has that number, or null.
		Account CharacterBySn(long characterSn)
		{
			return characterSn == 0 ? null : accounts.Values.FirstOrDefault(a => a.CharacterSn == characterSn);
		}

		// A character as the friend lists show it.
		FriendsData FriendData(Account other, long requestSn = 0, DateTime summonDate = default(DateTime))
		{
			FriendsData friend = new FriendsData();
			friend.character_sn = other.CharacterSn;
			friend.character_name = other.CharacterName;
			friend.character_exp = other.Exp;
			friend.guild_name = GuildName(other);
			friend.guild_emblem = GuildEmblem(other);
			friend.isLogin = online.Contains(other.DeviceKey);
			friend.last_login_date = other.LastLogin.ToUniversalTime();
			friend.summon_date = summonDate.ToUniversalTime();
			friend.request_sn = requestSn;
			return friend;
		}

		List<FriendsData> FriendsOf(Account account)
		{
			return account.Friends.Select(f => new { f, other = CharacterBySn(f.CharacterSn) }).Where(x => x.other != null)
				.Select(x => FriendData(x.other, 0, x.f.SummonDate)).ToList();
		}

		// Other characters that are not friends yet and were not asked already (either way).
		List<FriendsData> Recommended(Account account)
		{
			return accounts.Values.Where(a => a != account && a.HasCharacter && account.FindFriend(a.CharacterSn) == null
					&& !a.FriendRequests.Any(r => r.FromSn == account.CharacterSn) && !account.FriendRequests.Any(r => r.FromSn == a.CharacterSn))
				.OrderBy(a => a.CharacterSn).Take(RecommendCount).Select(a => FriendData(a)).ToList();
		}

		List<FriendsData> RequestsOf(Account account)
		{
			return account.FriendRequests.Select(r => new { r, from = CharacterBySn(r.FromSn) }).Where(x => x.from != null)
				.Select(x => FriendData(x.from, x.r.RequestSn)).ToList();
		}

		ResponseBase FriendList(Session session, Req_FriendList req)
		{
			Account account = Character(session);
			if (account == null)
				return Refuse();
			return new Res_FriendList { friends_data = FriendsOf(account) };
		}

		ResponseBase FriendRecommendList(Session session, Req_FriendRecommendList req)
		{
			Account account = Character(session);
			if (account == null)
				return Refuse();
			return new Res_FriendRecommendList { recommend_data = Recommended(account) };
		}

		// The character of that exact name; an unknown name (or one's own) is refused.
		ResponseBase FriendSearch(Session session, Req_FriendSearch req)
		{
			Account account = Character(session);
			if (account == null)
				return Refuse();
			Account found = accounts.Values.FirstOrDefault(a => a != account && a.HasCharacter && a.CharacterName == req.character_name);
			if (found == null)
				return new ResponseBase { error_code = (int)SERVER_ERROR.NOT_FOUND_USER };
			return new Res_FriendSearch { search_data = FriendData(found) };
		}

		// Sends the other character a request; answers the recommendation as it stands after it.
		ResponseBase FriendRequest(Session session, Req_FriendRequest req)
		{
			Account account = Character(session);
			Account other = CharacterBySn(req.character_sn_res);
			if (account == null || other == null || other == account || account.FindFriend(other.CharacterSn) != null
				|| other.FriendRequests.Any(r => r.FromSn == account.CharacterSn))
				return Refuse();

			long last = accounts.Values.SelectMany(a => a.FriendRequests).Select(r => r.RequestSn).DefaultIfEmpty(0).Max();
			other.FriendRequests.Add(new FriendRequest { RequestSn = last + 1, FromSn = account.CharacterSn });
			return new Res_FriendRequest { request_data = Recommended(account) };
		}

		ResponseBase FriendRequestList(Session session, Req_FriendRequestList req)
		{
			Account account = Character(session);
			if (account == null)
				return Refuse();
			return new Res_FriendRequestList { request_data = RequestsOf(account) };
		}

		// Accepts (both become friends) or declines a request sent to this character; answers the requests left.
		ResponseBase FriendAccept(Session session, Req_FriendAccept req)
		{
			Account account = Character(session);
			FriendRequest request = account == null ? null : account.FriendRequests.Find(r => r.RequestSn == req.request_sn);
			if (request == null)
				return Refuse();

			account.FriendRequests.Remove(request);
			Account other = CharacterBySn(request.FromSn);
			if (req.is_accept && other != null && account.FindFriend(other.CharacterSn) == null)
			{
				DateTime now = Account.Clock();
				account.Friends.Add(new Friend { CharacterSn = other.CharacterSn, SummonDate = now });
				other.Friends.Add(new Friend { CharacterSn = account.CharacterSn, SummonDate = now });
				other.FriendRequests.RemoveAll(r => r.FromSn == account.CharacterSn);
			}
			return new Res_FriendAccept { friends_data = RequestsOf(account), friends_current_count = account.Friends.Count };
		}

		// Ends a friendship, on both sides.
		ResponseBase FriendDel(Session session, Req_FriendDel req)
		{
			Account account = Character(session);
			Friend friend = account == null ? null : account.FindFriend(req.character_sn_friend);
			if (friend == null)
				return Refuse();

			account.Friends.Remove(friend);
			Account other = CharacterBySn(req.character_sn_friend);
			if (other != null)
				other.Friends.RemoveAll(f => f.CharacterSn == account.CharacterSn);
			return new Res_FriendDel { friends_data = FriendsOf(account), friends_current_count = account.Friends.Count };
		}

		// Another character's profile: level (its exp), guild and the items it wears.
		ResponseBase GetOtherCharacterData(Session session, Req_GetOtherCharacterData req)
		{
			Account other = CharacterBySn(req.character_sn);
			if (Character(session) == null || other == null)
				return Refuse();

			return new Res_GetOtherCharacterData { character_data = OtherCharacter(other) };
		}

		// A character as others see it: level (its exp), guild, whether it is on, and the items it wears.
		OtherCharacterData OtherCharacter(Account other)
		{
			OtherCharacterData character = new OtherCharacterData();
			character.character_sn = other.CharacterSn;
			character.character_name = other.CharacterName;
			character.character_exp = other.Exp;
			character.guild_name = GuildName(other);
			character.guild_emblem = GuildEmblem(other);
			character.is_login = online.Contains(other.DeviceKey);
			character.wear_item = other.Inventory.Where(i => i.item_state == 1).ToList();
			return character;
		}

		// Pays the reset item's gem price and makes every friend summonable now.
		ResponseBase FriendSummonReset(Session session, Req_FriendSummonReset req)
		{
			Account account = Character(session);
			if (account == null)
				return Refuse();
			int price = GameData.Int(data.Item(SummonResetItem), "BuyPrice");
			if (account.Gem < price)
				return new ResponseBase { error_code = (int)SERVER_ERROR.NOT_ENOUGH_GEM };

			account.Gem -= price;
			DateTime now = Account.Clock();
			foreach (Friend friend in account.Friends)
				friend.SummonDate = now;
			return new Res_FriendSummonReset { friends_data = FriendsOf(account), remain_gem = account.Gem };
		}
	}
}
