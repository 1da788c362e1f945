/*
 * Three expedition states starting at 1, so a status of 0 matches no member.
 */
namespace BMNet
{
	// ExpeditionInfo.expedition_status.
	public enum ExpeditionStatus
	{
		RUN = 1,
		RUN_ATTACKED = 2,
		END_ATTACKED = 3
	}
}
