// Stand-in for GooglePurchaseTemplate (Stan's Assets Android Native): one purchase as Google Play reports it.
public class GooglePurchaseTemplate
{
	public string SKU;
	public string OrderId;
	public string OriginalJson;
	public string Signature;
	public GooglePurchaseState State;
	public long Time;
}
