namespace BMNet
{
	// ResponseBase.error_code: SUCCESS, or why the server refused a request.
	public enum SERVER_ERROR
	{
		SUCCESS = 0,
		DUPLICATE_LOGIN = 1,
		FORBIDDEN_INGAME_ACTION_STOP = 2,
		INGAME_NOTICE = 3,
		NO_MATERIAL = 4,
		GAME_ALREADY_END = 5,
		EXPEDITION_CHANGED = 6,
		WORLDBOSS_CLOSED = 7,
		WORLDBOSS_DEAD = 8,
		WORLDBOSS_TIME_OVER = 9,
		APK_NEW_VERSION_FORCE = 10,
		DESPAIR_SEASON_END = 11,
		DESPAIR_LEAGUE_CHANGED = 12,
		USED_NICKNAME = 13,
		JAIL_BROKEN_USER = 131,
		USE_CONSUMABLE_FAIL = 308,
		TIME_OVER = 324,
		// a shop product bought up to its limit, or a black-market ware already sold
		SOLD_OUT = 401,
		// 901 and above: an in-app purchase was refused
		PURCHASE_FAIL = 901,
		GUILD_JOINED = 1106,
		GUILD_ALREADY_MEMBER = 1118,
		MAINTENANCE = 9999
	}
}
