// Stand-in for GoogleProductTemplate (Stan's Assets Android Native): a product's details as the store lists them.
public class GoogleProductTemplate
{
	public string Price;
	public string PriceCurrencyCode;
}
