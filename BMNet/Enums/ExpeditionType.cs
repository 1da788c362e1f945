namespace BMNet
{
	// The kinds of expedition (the mine yields gold, the catacomb bone, the refinery items).
	public enum ExpeditionType
	{
		MINE = 1,
		Mine = MINE,
		GOLD = MINE,
		CATACOMB = 2,
		Catacomb = CATACOMB,
		BONE = CATACOMB,
		REFINERY = 3,
		Refinery = REFINERY,
		SMELT = REFINERY,
		ITEM = REFINERY,
		AMBER = REFINERY,
		TEMPLE = 4,
		Temple = TEMPLE,
		GateOfEco = 5
	}
}
