// Stand-in for TuneSDK.TuneItem (Tune attribution SDK): one item of a measured purchase.
namespace TuneSDK
{
	public class TuneItem
	{
		public string name;
		public string attribute1;
		public string attribute2;
		public double unitPrice;
		public int quantity;
		public double revenue;
	}
}
