using static ObvoVan.Gem;

/// <summary>
/// Connect catapult data.
/// It used as a paramater (which is slightly hacky), that optionally tells the StateConnectCatapult how we want to connect to catapult
/// </summary>
public class ConnectCatapultData
{
	public ConnectCatapultData()
	{
		
	}

	public PlayerSave PlayerSave;
	public string FacebookID;
	public string FacebookAccessToken;

	public bool IsSession { get { return(PlayerSave != null && PlayerSave.IsValid); } }
	public bool IsFacebook { get { return(FacebookID != null && FacebookAccessToken != null); } }
	/// <summary>
	/// Guest requires no valid save and both Facebook fields null. If only one Facebook field is
	/// set, all three flags are false.
	/// </summary>
	public bool IsGuest { get { return((PlayerSave == null || PlayerSave.IsValid == false) && FacebookID == null && FacebookAccessToken == null); } }

	public void Destroy()
	{
		PlayerSave = null;
	}
}
