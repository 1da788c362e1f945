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
			res.cracks_data = account.Cracks;
			return res;
		}
	}
}
