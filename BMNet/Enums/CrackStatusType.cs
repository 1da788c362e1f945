namespace BMNet
{
	// CrackData.status_type: whose crack it is. The crack list's slots name the same meanings by where the crack's game
	// stands: a crack not opened is ready to be opened, a friend's shared crack waits for its members, one's own opened
	// crack is being played.
	public enum CrackStatusType
	{
		RECOMMEND = 0,
		FRIEND = 1,
		MY = 2,
		DT_READY = RECOMMEND,
		DT_WAIT = FRIEND,
		DT_PLAY = MY
	}
}
