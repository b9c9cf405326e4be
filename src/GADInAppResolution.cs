/// <summary>
/// In-app purchase resolutions, numbered 0 to 3 with RESOLUTION_SUCCESS as zero.
/// </summary>
public enum GADInAppResolution
{
	RESOLUTION_SUCCESS, 
	RESOLUTION_FAILURE, 
	RESOLUTION_INVALID_PRODUCT, 
	RESOLUTION_CANCELLED
}
