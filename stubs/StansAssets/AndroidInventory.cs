// Stand-in for AndroidInventory (Stan's Assets Android Native): the billing inventory, the store's product details and the purchases not yet consumed.
using System.Collections.Generic;

public class AndroidInventory
{
	private readonly List<GooglePurchaseTemplate> purchases = new List<GooglePurchaseTemplate>();

	public List<GooglePurchaseTemplate> Purchases
	{
		get { return purchases; }
	}

	// The store here lists no product details (no prices), so there are none to give.
	public GoogleProductTemplate GetProductDetails(string sku)
	{
		return null;
	}
}
