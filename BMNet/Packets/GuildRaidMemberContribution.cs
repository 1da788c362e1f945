/*
 * Empty request; the response returns mem_list as GuildBossMemberContributionData, a different
 * element type from GuildRaidMemberList's mem_list.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_GUILD_RAIDBOSS_CONTRIBUTION_REQ
	public class Req_GuildRaidMemberContribution : RequestBase
	{
	}

	// PROTOCOL_GUILD_RAIDBOSS_CONTRIBUTION_RES
	public class Res_GuildRaidMemberContribution : ResponseBase
	{
		public List<GuildBossMemberContributionData> mem_list;
	}
}
