/// <summary>
/// Screen positions used when placing banners.
/// </summary>
public enum ScreenPosition
{
	/// <summary>
	/// Positions form a row-major 3x3 grid: value / 3 is the row and value % 3 the column, so Right
	/// = 5 is row 1, column 2.
	/// </summary>
	UpperLeft, 
	UpperMiddle,
	UpperRight, 
	Left, 
	Middle, 
	Right, 
	LowerLeft, 
	LowerMiddle,
	LowerRight
}
