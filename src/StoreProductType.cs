/// <summary>
/// Shop product kinds; NONE is 0 and TOTAL (4) is one past PACK.
/// </summary>
public enum StoreProductType
{
	NONE = 0,
	PRIMARY_MONEY, 
	SECONDARY_MONEY, 
	PACK, 
	TOTAL
}
