using System.Security.Cryptography;

public enum TransactionStatusType
{
	/// <summary>
	/// WAITING is 0, so an unset status reads as waiting.
	/// </summary>
	WAITING = 0,
	COMPLETED, 
	RESTORED, 
	FAILED, 
	ERROR, 
	// Failures the server's verification answers with (PurchaseCatapultConnection)
	FAILED_ALREADY_PURCHASED, 
	FAILED_UNVERIFIABLE
}
