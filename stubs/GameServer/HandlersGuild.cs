// Stand-in for the game's server: guilds (create, list, search, join, info, notice, attend, donate, rewards, members, grades, leave, disband).
using System;
using System.Collections.Generic;
using System.Linq;
using BMNet;

namespace GameServer
{
	public partial class Handlers
	{
		// The guild a character belongs to, or null.
		Guild GuildOf(Account account)
		{
			return account.GuildSn == 0 ? null : GuildBySn(account.GuildSn);
		}

		Guild GuildBySn(int guildSn)
		{
			return accounts.Values.Select(a => a.Guild).FirstOrDefault(g => g != null && g.GuildSn == guildSn);
		}

		string GuildName(Account account)
		{
			Guild guild = GuildOf(account);
			return guild == null ? string.Empty : guild.Name;
		}

		int GuildEmblem(Account account)
		{
			Guild guild = GuildOf(account);
			return guild == null ? 0 : guild.Emblem;
		}
	}
}
