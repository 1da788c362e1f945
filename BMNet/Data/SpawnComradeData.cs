/*
 * A comrade spawn entry that carries another player's full character data.
 */
namespace BMNet
{
	public class SpawnComradeData
	{
		public string uid;
		public SpawnerType spawner_type;
		public OtherCharacterData comrade_data;
	}
}
