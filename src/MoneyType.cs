/// <summary>
/// Two currencies, PRIMARY 0 and SECONDARY 1; a default value reads as PRIMARY.
/// </summary>
public enum MoneyType
{
	PRIMARY = 0,
	SECONDARY = 1
}
