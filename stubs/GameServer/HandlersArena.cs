// Stand-in for the game's server: the arena's coins and the end of a match.
using System;
using System.Text.Json.Nodes;
using BMNet;

namespace GameServer
{
	public partial class Handlers
	{
		// The arena coins the account may still get today (the 1:1 row's daily limit less what matches gave today),
		// and the seconds until that count starts again.
		ResponseBase ArenaData(Session session, Req_ArenaData req)
		{
			Account account = Character(session);
			JsonNode row = data.Arena(MatchType.OneVsOne);
			if (account == null || row == null)
				return Refuse();

			Res_ArenaData res = new Res_ArenaData();
			res.remain_coin = Math.Max(0, GameData.Int(row, "RewardLimitPerDay") - account.ArenaCoinsToday());
			res.remain_sec = account.SecondsToNextArenaDay();
			return res;
		}

		// A match's result: the achievements' progress and the win or loss counted, and the match type's reward (its win or lose amount of the reward
		// item, no more than what today's limit leaves) given; the reward entry answered with the count given.
		ResponseBase ArenaEnd(Session session, Req_ArenaEnd req)
		{
			Account account = Character(session);
			JsonNode row = data.Arena(req.match_type);
			JsonNode limit = data.Arena(MatchType.OneVsOne);
			if (account == null || row == null || limit == null || data.Item(GameData.Int(row, "RewardIndex")) == null)
				return Refuse();

			UpdateAchievements(account, req.achieve_update_datas);
			if (req.is_win)
				account.ArenaWins++;
			else
				account.ArenaLosses++;
			int left = Math.Max(0, GameData.Int(limit, "RewardLimitPerDay") - account.ArenaCoinsToday());
			int count = Math.Min(left, GameData.Int(row, req.is_win ? "WinRewardAmount" : "LoseRewardAmount"));
			account.ArenaCoins += count;

			Res_ArenaEnd res = new Res_ArenaEnd();
			res.get_item = Give(account, GameData.Int(row, "RewardIndex"), count);
			return res;
		}
	}
}
