// Stand-in for BillingResult (Stan's Assets Android Native): the answer to a billing request, with its purchase when there is one.
public class BillingResult
{
	private readonly bool isSuccess;
	private readonly GooglePurchaseTemplate purchase;

	internal BillingResult(bool isSuccess, GooglePurchaseTemplate purchase)
	{
		this.isSuccess = isSuccess;
		this.purchase = purchase;
	}

	public bool IsSuccess
	{
		get { return isSuccess; }
	}

	public GooglePurchaseTemplate Purchase
	{
		get { return purchase; }
	}
}
