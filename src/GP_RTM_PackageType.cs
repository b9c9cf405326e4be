/// <summary>
/// Package type: reliable or unreliable.
/// </summary>
public enum GP_RTM_PackageType
{
	/// <summary>
	/// Explicit 0 and 1, the same order as GP_RTM_MessageType and GameCenterDataSendType.
	/// </summary>
	RELIABLE = 0, 
	UNRELIABLE = 1
}
