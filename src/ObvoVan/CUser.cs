namespace ObvoVan
{
	using System;
	using Newtonsoft.Json;

/**
 * User class
 */
public class CUser : CEntity, ICUser
{
	/**
	 * Constructor
	 */
	public CUser()
	{
		ServerClassName = "com.obvovan.catapult.entity.User";
	}




	/**
	 * Do we need to set a Nickname
	 */
	[JsonIgnore]
	public bool NeedsNickname
	{
		get
		{
			// Unset when either is null or the nickname equals the key ignoring case, e.g. key
			// "Abc" and nickname "abc".
			return (Nickname == null || Key == null || Key.ToLower() == Nickname.ToLower());
		}
	}


	/**
	 * The user's nickname
	 */
	public string Nickname { get; set; }


	/**
	 * FacebookID key
	 */
	[JsonProperty(PropertyName = "facebookId")]
	public string FacebookID { get; set; }


	/**
	 * Real user (not even a tempUser)
	 */
	public bool IsRealUser { get; set; }


	/**
	 * Temporary user (not linked to GameCenter / Google Plus / Facebook)
	 */
	public bool IsTempUser { get; set; }




	/**
	 * ToString override
	 */
	public override string ToString()
	{
		return "[CUser key: " + Key + ", nickname: " + Nickname + "]";
	}


	/**
	 * ICUser key
	 */
	string ICUser.Key
	{
		// Explicit interface member forwarding to the inherited Key.
		get { return Key; }
		set { Key = value; }
	}
}

}
