/// <summary>
/// Lists the two capture modes, thumbnail and full-size photo, numbered 0 and 1.
/// </summary>
public enum AN_CameraCaptureType : int {
	Thumbnail	  = 0,
	FullSizePhoto = 1
}
