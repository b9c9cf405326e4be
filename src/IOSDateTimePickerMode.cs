/// <summary>
/// Mode of the time picker.
/// </summary>
public enum IOSDateTimePickerMode
{
	/// <summary>
	/// Numbering starts at 1, so zero matches no picker mode.
	/// </summary>
	Time = 1, 
	Date = 2, 
	DateAndTime = 3, 
	CountdownTimer = 4
}
