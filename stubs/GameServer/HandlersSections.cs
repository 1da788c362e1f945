// Stand-in for the game's server: the camp sections' list requests (dungeons, cracks, salvation, despair, plunder, guilds), answered from the account.
using System;
using System.Collections.Generic;
using BMNet;

namespace GameServer
{
	public partial class Handlers
	{
		ResponseBase GetDungeonList(Session session, Req_GetDungeonList req)
		{
			Account account = Character(session);
			if (account == null)
				return Refuse();

			Res_GetDungeonList res = new Res_GetDungeonList();
			res.dungeon_list = account.Dungeons;
			return res;
		}

		ResponseBase CrackList(Session session, Req_CrackList req)
		{
			Account account = Character(session);
			if (account == null)
				return Refuse();

			Res_CrackList res = new Res_CrackList();
			res.cracks_data = Cracks(account);
			return res;
		}

		ResponseBase GetPlunder(Session session, Req_GetPlunder req)
		{
			Account account = Character(session);
			if (account == null)
				return Refuse();

			Res_GetPlunder res = new Res_GetPlunder();
			res.plunder_massage = account.PlunderMessage;
			res.plunder = Plunders(account, Account.Clock());
			return res;
		}

		// The character's league; the season runs to the end of the week; no rank yet; the corrupt players to hunt.
		ResponseBase GetSalvationList(Session session, Req_GetSalvationList req)
		{
			Account account = Character(session);
			if (account == null)
				return Refuse();

			Res_GetSalvationList res = new Res_GetSalvationList();
			res.league_type = account.SalvationLeague;
			res.remain_season_end_sec = SecondsToWeekEnd(DateTime.Now);
			res.my_rank = null;
			res.salvation_data = SalvationTargets(account);
			return res;
		}

		// The floor the character reached and its souls, in its league (the salvation one); the season runs to the end of
		// the week; no try made and no rank yet.
		ResponseBase GetDespairList(Session session, Req_GetDespairList req)
		{
			Account account = Character(session);
			if (account == null)
				return Refuse();

			Res_GetDespairList res = new Res_GetDespairList();
			res.floor_status = account.DespairFloor;
			res.soul_point = account.DespairSoul;
			res.try_count = 0;
			res.league_type = account.SalvationLeague;
			res.remaind_sec = SecondsToWeekEnd(DateTime.Now);
			res.my_rank = 0;
			return res;
		}

		// The grade the character fights the boss at (its lowest until a clear raises it); no clear at that grade yet, no
		// free level-down waiting.
		ResponseBase GetWorldboss(Session session, Req_GetWorldboss req)
		{
			Account account = Character(session);
			int lowest;
			if (account == null || !data.WorldBosses().TryGetValue(req.boss_index, out lowest))
				return Refuse();

			int grade;
			if (!account.WorldBossGrades.TryGetValue(req.boss_index, out grade))
				grade = lowest;
			Res_GetWorldboss res = new Res_GetWorldboss();
			res.boss_grade = (byte)grade;
			res.boss_top_grade = (byte)grade;
			res.clear_count = 0;
			res.remain_free_level_down_sec = 0;
			return res;
		}

		// Seconds from now to the start of next Monday.
		static int SecondsToWeekEnd(DateTime now)
		{
			int days = ((int)DayOfWeek.Monday - (int)now.DayOfWeek + 7) % 7;
			DateTime end = now.Date.AddDays(days == 0 ? 7 : days);
			return (int)(end - now).TotalSeconds;
		}
	}
}
