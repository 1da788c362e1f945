/*
 * Body parts, where HEAD and Body are aliases of Head and Chest.
 */
namespace BMNet
{
	public enum BodyParts
	{
		None = 0,
		Head = 1,
		HEAD = Head,
		Chest = 2,
		Body = Chest,
		Tail = 3,
		RIGHT_ARM = 4,
		shin_l = 5,
		shin_r = 6
	}
}
