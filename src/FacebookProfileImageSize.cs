/// <summary>
/// Profile picture sizes named in lowercase, so ToString() gives those exact lowercase words.
/// </summary>
public enum FacebookProfileImageSize
{
	large, 
	normal, 
	small, 
	square
}
