/// <summary>
/// Message type: reliable or unreliable.
/// </summary>
public enum GP_RTM_MessageType
{
	/// <summary>
	/// This has the same 0/1 layout as GP_RTM_PackageType, so the two cast directly.
	/// </summary>
	Reliable, 
	Unreliable
}
