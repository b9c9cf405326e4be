/// <summary>
/// Shop offer badges; NONE is 0 and TOTAL (3) is one past POPULAR.
/// </summary>
public enum StoreProductOfferType
{
	NONE = 0,
	BEST, 
	POPULAR, 
	TOTAL
}
