/*
 * Arena match kinds, sent as Req_ArenaEnd.match_type.
 */
namespace BMNet
{
	public enum MatchType
	{
		OneVsOne = 0,
		Arena_Friend = 1,
		Arena_Death_Small = 2,
		Arena_Death_Large = 3
	}
}
