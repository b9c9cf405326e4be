/// <summary>
/// Transaction states of an in-app purchase.
/// </summary>
public enum InAppPurchaseState
{
	/// <summary>
	/// Purchased is 0, so an unset state reads as purchased.
	/// </summary>
	Purchased, 
	Failed, 
	Deferred, 
	Restored
}
