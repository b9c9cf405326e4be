// Stand-in for the mobile native plug-in family's Facebook wrapper (SPFacebook, FacebookUserInfo,
// FBAppRequestResult). It initialises and never signs anyone in: Login answers "authentication_failed",
// LoadUserData "user_data_failed_to_load", an app request fails. Answers come next frame.
// Events: "facebook_inited", "authentication_succeeded" (never), "authentication_failed",
// "user_data_loaded" (never), "user_data_failed_to_load".
using System;
using System.Collections.Generic;
using UnityEngine;

public class FacebookUserInfo
{
	public string id;
	public string name;
	public string first_name;
	public string last_name;
	public string username;

	public event Action<FacebookUserInfo> OnProfileImageLoaded;

	/// <summary>No picture service here: there is no address for any size.</summary>
	public string GetProfileUrl(FacebookProfileImageSize size)
	{
		return null;
	}

	/// <summary>No picture is ever loaded: null for every size.</summary>
	public Texture2D GetProfileImage(FacebookProfileImageSize size)
	{
		return null;
	}

	/// <summary>Answers OnProfileImageLoaded at once, with no picture loaded (GetProfileImage stays null).</summary>
	public void LoadProfileImage(FacebookProfileImageSize size)
	{
		if (OnProfileImageLoaded != null) OnProfileImageLoaded(this);
	}
}

public class FBAppRequestResult
{
	public FBAppRequestResult(bool isSucceeded, List<string> recipients)
	{
		IsSucceeded = isSucceeded;
		Recipients = recipients;
	}

	public bool IsSucceeded { get; private set; }
	public List<string> Recipients { get; private set; }
}

public class SPFacebook : SA_Singleton<SPFacebook>
{
	public event Action<FBAppRequestResult> OnAppRequestCompleteAction;

	public bool IsInited { get; private set; }

	/// <summary>Nobody is ever signed in.</summary>
	public bool IsLoggedIn
	{
		get { return false; }
	}

	public string UserId
	{
		get { return null; }
	}

	public string AccessToken
	{
		get { return null; }
	}

	public FacebookUserInfo userInfo
	{
		get { return null; }
	}

	public void Init()
	{
		callNextFrame(() =>
		{
			IsInited = true;
			FB.IsInitialized = true;
			dispatch("facebook_inited");
		});
	}

	public void Login()
	{
		callNextFrame(() => dispatch("authentication_failed"));
	}

	public void Logout()
	{
	}

	public void LoadUserData()
	{
		callNextFrame(() => dispatch("user_data_failed_to_load"));
	}

	/// <summary>Nobody is signed in to send it: the request fails, with no recipients.</summary>
	public void AppRequest(string message, string[] to, List<object> filters, string[] excludeIds, int? maxRecipients, string data, string title)
	{
		callNextFrame(() =>
		{
			if (OnAppRequestCompleteAction != null) OnAppRequestCompleteAction(new FBAppRequestResult(false, new List<string>()));
		});
	}
}
