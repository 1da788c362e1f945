namespace BMNet
{
	// Which spawner of the map a spawn entry of a game answer is for.
	public enum SpawnerType
	{
		Monster = 1,
		TYPE_EACH = Monster,
		Boss = 2,
		BossMonster = Boss,
		TYPE_BOSS = Boss,
		Comrade = 3,
		Companion = Comrade,
		NPC_COMRADE = Comrade,
		CoalitionSpawner = Comrade,
		Corrupt = 4,
		CorruptSpawner = Corrupt,
		Object = 5,
		RandomObject = Object,
		ItemBox = 6
	}
}
