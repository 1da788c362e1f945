// Stand-in for AndroidInAppPurchaseManager (Stan's Assets Android Native): Google Play billing that answers, a frame later, that nothing is paid; only a test's own call makes a purchase paid.
using System;
using System.Collections.Generic;

public class AndroidInAppPurchaseManager : SA.Common.Pattern.Singleton<AndroidInAppPurchaseManager>
{
	public static event Action<BillingResult> ActionBillingSetupFinished;
	public static event Action<BillingResult> ActionRetrieveProducsFinished;
	public static event Action<BillingResult> ActionProductPurchased;
	public static event Action<BillingResult> ActionProductConsumed;

	private static readonly HashSet<string> paidByTest = new HashSet<string>();
	private static int testOrderCount = 0;

	private readonly AndroidInventory inventory = new AndroidInventory();
	private readonly List<string> products = new List<string>();
	private readonly Queue<Action> answers = new Queue<Action>();

	public static AndroidInAppPurchaseManager Client
	{
		get { return Instance; }
	}

	public AndroidInventory Inventory
	{
		get { return inventory; }
	}

	// For tests only: the next Purchase of this product answers paid, as if the player had paid for it.
	public static void PayNextPurchaseForTest(string sku)
	{
		paidByTest.Add(sku);
	}

	public void AddProduct(string sku)
	{
		if (!products.Contains(sku))
			products.Add(sku);
	}

	public void Connect(string base64EncodedPublicKey)
	{
		Answer(() => ActionBillingSetupFinished, new BillingResult(true, null));
	}

	// The store here lists no product details, so the inventory keeps none.
	public void RetrieveProducDetails()
	{
		Answer(() => ActionRetrieveProducsFinished, new BillingResult(true, null));
	}

	public void Purchase(string sku)
	{
		if (!paidByTest.Remove(sku))
		{
			Answer(() => ActionProductPurchased, new BillingResult(false, null));
			return;
		}

		testOrderCount++;
		var purchase = new GooglePurchaseTemplate();
		purchase.SKU = sku;
		purchase.OrderId = "TEST." + testOrderCount;
		purchase.Time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		purchase.State = GooglePurchaseState.INITIATED;
		purchase.Signature = string.Empty;
		purchase.OriginalJson = "{\"orderId\":\"" + purchase.OrderId + "\",\"productId\":\"" + sku
			+ "\",\"purchaseTime\":" + purchase.Time + ",\"purchaseState\":0}";
		inventory.Purchases.Add(purchase);

		Answer(() => ActionProductPurchased, new BillingResult(true, purchase));
	}

	// Consuming takes a paid purchase out of the inventory; there is nothing to consume for an unpaid product.
	public void Consume(string sku)
	{
		GooglePurchaseTemplate purchase = inventory.Purchases.Find(p => p.SKU == sku);
		if (purchase == null)
		{
			Answer(() => ActionProductConsumed, new BillingResult(false, null));
			return;
		}

		inventory.Purchases.Remove(purchase);
		Answer(() => ActionProductConsumed, new BillingResult(true, purchase));
	}

	// The store answers on a later frame, to whoever listens then.
	private void Answer(Func<Action<BillingResult>> listeners, BillingResult result)
	{
		answers.Enqueue(() =>
		{
			Action<BillingResult> handler = listeners();
			if (handler != null)
				handler(result);
		});
	}

	void Update()
	{
		int count = answers.Count;
		for (int i = 0; i < count; i++)
			answers.Dequeue()();
	}
}
