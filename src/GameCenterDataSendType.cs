/// <summary>
/// Delivery modes for sent data; RELIABLE is 0 and thus the default.
/// </summary>
public enum GameCenterDataSendType
{
	RELIABLE, 
	UNRELIABLE
}
