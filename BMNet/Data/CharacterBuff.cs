/*
 * A buff type with its remaining seconds, as the quest-creation answers list it.
 */
namespace BMNet
{
	public class CharacterBuff
	{
		public int type;
		public int remain_sec;
	}
}
