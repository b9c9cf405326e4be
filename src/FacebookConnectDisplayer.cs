/*
 * Fills six UI text labels on the social-connect screen with localised strings once, in Start, and
 * clears its references to them in OnDestroy. Every field must be assigned in the inspector,
 * because Start writes to each label without a null check.
 */
using UnityEngine;

using static ObvoVan.Gem;
using UnityEngine.UI;

public class FacebookConnectDisplayer : MonoBehaviour
{
	#region Attributes
	public Text			TxtButtonFacebook;
	public Text			TxtRecommended;
	public Text			TxtFacebookPost;
	public Text			TxtPlayWithFriends;
	public Text			TxtStats;
	public Text			TxtDevices;
	#endregion
	
	#region MonoBehaviour method
	public void Start()
	{
		TxtButtonFacebook.text		= Localise.Get(LocaliseConstants.LOGIN_FACEBOOK_CONNECT);
		TxtRecommended.text			= Localise.Get(LocaliseConstants.LOGIN_FACEBOOK_RECOMMENDED);
		TxtFacebookPost.text		= Localise.Get(LocaliseConstants.LOGIN_FACEBOOK_POST_INFO);
		TxtPlayWithFriends.text		= Localise.Get(LocaliseConstants.LOGIN_PLAY_WITH_FRIENDS);
		TxtStats.text				= Localise.Get(LocaliseConstants.LOGIN_FOLLOW_STATS);
		TxtDevices.text				= Localise.Get(LocaliseConstants.LOGIN_PLAY_ON_DEVICES);
	}
	
	/// <summary>
	/// Only drops this component's references to the labels; the labels themselves are not
	/// destroyed here.
	/// </summary>
	public void OnDestroy()
	{
		TxtButtonFacebook					= null;
		TxtRecommended						= null;
		TxtFacebookPost						= null;
		TxtPlayWithFriends					= null;
		TxtStats							= null;
		TxtDevices							= null;
	}
	#endregion
}
