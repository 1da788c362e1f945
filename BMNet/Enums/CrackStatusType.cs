namespace BMNet
{
	// CrackData.status_type: whose crack it is, and where its game stands.
	public enum CrackStatusType
	{
		RECOMMEND = 0,
		FRIEND = 1,
		MY = 2,
		DT_WAIT = 3,
		DT_READY = 4,
		DT_PLAY = 5
	}
}
