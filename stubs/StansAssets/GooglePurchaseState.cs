// Stand-in for GooglePurchaseState (Stan's Assets Android Native): the state of a purchase; one paid for but not yet consumed is INITIATED.
public enum GooglePurchaseState
{
	INITIATED,
}
