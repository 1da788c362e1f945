// Stand-in for the game's server: an account's friends, the friend requests it was sent, and its guild (the guild itself is kept on its master's account), as the server keeps them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public partial class Account
	{
		// The friends (their character numbers) and when each can be summoned again.
		public List<Friend> Friends = new List<Friend>();

		// The friend requests other characters sent this one, waiting for an answer.
		public List<FriendRequest> FriendRequests = new List<FriendRequest>();

		// The guild this character belongs to (0: none) and its grade there (0 master, 1 vice master, 2 member).
		public int GuildSn;
		public int GuildGrade;
		// The guild whose master this character is (null otherwise): its record moves with the master's seat.
		public Guild Guild;

		public Friend FindFriend(long characterSn)
		{
			return Friends.Find(f => f.CharacterSn == characterSn);
		}

		// The friends a fight summons (their character numbers), or null when one is not a friend or can't be summoned yet.
		public List<Friend> Summonable(List<long> characterSns, DateTime now)
		{
			List<Friend> summoned = (characterSns ?? new List<long>()).Select(FindFriend).ToList();
			return summoned.Any(f => f == null || f.SummonDate > now) ? null : summoned;
		}
	}

	public class Friend
	{
		public long CharacterSn;
		public DateTime SummonDate;
	}

	public class FriendRequest
	{
		public long RequestSn;
		public long FromSn;
	}

	public class Guild
	{
		public int GuildSn;
		public string Name;
		public string Introduce;
		public string Notice = string.Empty;
		public int Emblem;
		public int Level = 1;
		public int Coin;
		public int Fame;
		public int LimitCount;
		// Whether join requests are taken (Req_GuildJoinStauts).
		public bool JoinOpen = true;
		public List<GuildMember> Members = new List<GuildMember>();
		// The characters that asked to join, and when.
		public List<GuildJoin> Joins = new List<GuildJoin>();
		public List<GuildPost> Posts = new List<GuildPost>();
		// The raid boss summoned (null while none is).
		public GuildRaid Raid;
	}

	public class GuildRaid
	{
		public int BossIndex;
		public int Difficulty;
		public DateTime Summoned;
		// The damage the members' raids dealt (the raid's games, played elsewhere, add to it).
		public long Damage;
	}

	public class GuildMember
	{
		public long CharacterSn;
		public int Contribution;
		public DateTime LastAttend;
		public DateTime LastUpdate;
		// The next character level whose guild reward this member can take, and whether the rank reward is taken.
		public int RewardLevel = 1;
		public bool RankRewardTaken;
		// In the raid: the points from attacking and from helping (summoned by others), the raids played, the times
		// summoned, and whether its reward is taken.
		public int RaidAttack;
		public int RaidHelp;
		public int RaidPlays;
		public int RaidSummoned;
		public bool RaidRewardTaken;
	}

	public class GuildJoin
	{
		public long CharacterSn;
		public DateTime Date;
	}

	public class GuildPost
	{
		public long PostSn;
		public int PostType;
		public int RewardType;
		public int RewardCount;
	}
}
