/// <summary>
/// Image formats to be passed when saving images to the camera roll
/// </summary>
public enum IOSGalleryLoadImageFormat
{
	/// <summary>
	/// PNG is 0 and therefore the default format.
	/// </summary>
	PNG, 
	JPEG
}
