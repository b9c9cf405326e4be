/// <summary>
/// iOS specific errorCode for transactions.
/// </summary>
public enum IOSTransactionErrorCode
{
	/// <summary>
	/// The implicit values 0 to 5 equal StoreKit's numbers for these SKError codes.
	/// </summary>
	SKErrorUnknown, 
	SKErrorClientInvalid, 
	SKErrorPaymentCancelled, 
	SKErrorPaymentInvalid, 
	SKErrorPaymentNotAllowed, 
	SKErrorStoreProductNotAvailable
}
