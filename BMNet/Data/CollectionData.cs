/*
 * One collection entry, as Res_CollectionList lists it per category.
 */
namespace BMNet
{
	public class CollectionData
	{
		public int collect_type;
		public int collect_index;
		public int collect_grade;
	}
}
