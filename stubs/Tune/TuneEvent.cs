// Stand-in for TuneSDK.TuneEvent (Tune attribution SDK): one measured event and its attributes.
namespace TuneSDK
{
	public class TuneEvent
	{
		public string name;
		public string attribute1;
		public string attribute2;
		public string attribute3;
		public string attribute4;
		public string attribute5;
		public int quantity;
		public double revenue;
		public double rating;
		public string currencyCode;
		public string advertiserRefId;
		public int level;
		public TuneItem[] eventItems;

		public TuneEvent()
		{
		}

		public TuneEvent(string name)
		{
			this.name = name;
		}
	}
}
