/// <summary>
/// Game request kinds starting at 1; zero is not a named value.
/// </summary>
public enum GPGameRequestType
{
	TYPE_GIFT = 1,
	TYPE_WISH = 2
}
