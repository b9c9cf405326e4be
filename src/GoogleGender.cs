/// <summary>
/// Gender values with Unknown at 0, so a default value reads as Unknown.
/// </summary>
public enum GoogleGender
{
	Unknown = 0, 
	Male = 1, 
	Female = 2
}
