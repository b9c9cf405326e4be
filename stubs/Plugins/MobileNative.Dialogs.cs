// Stand-in for the mobile native plug-in family's dialogs, rate popup, message box and store pages.
// There is no screen: a dialog keeps its title, message and listeners, and answers "complete"
// (data: the AndroidDialogResult) only when a test's own call picks the result with Answer().
// Last holds the dialog created last, for that test.
using UnityEngine;

public class AndroidDialog : UnionAssets.FLE.EventDispatcher
{
	public static AndroidDialog Last { get; private set; }

	public string title { get; protected set; }
	public string message { get; protected set; }

	public static AndroidDialog Create(string title, string message, string yes, string no)
	{
		AndroidDialog dialog = new GameObject("AndroidDialog").AddComponent<AndroidDialog>();
		dialog.title = title;
		dialog.message = message;
		Last = dialog;
		return dialog;
	}

	/// <summary>For tests: the player picks result; the dialog answers and closes.</summary>
	public void Answer(AndroidDialogResult result)
	{
		dispatch("complete", result);
		Destroy(gameObject);
	}
}

/// <summary>A dialog that also keeps the store page's url; it answers RATED, REMIND or DECLINED through Answer.</summary>
public class AndroidRateUsPopUp : AndroidDialog
{
	public static new AndroidRateUsPopUp Last { get; private set; }

	public string url { get; private set; }

	public static AndroidRateUsPopUp Create(string title, string message, string url, string yes, string later, string no)
	{
		AndroidRateUsPopUp popup = new GameObject("AndroidRateUsPopUp").AddComponent<AndroidRateUsPopUp>();
		popup.title = title;
		popup.message = message;
		popup.url = url;
		Last = popup;
		return popup;
	}
}

public class AndroidMessage : UnionAssets.FLE.EventDispatcher
{
	public static AndroidMessage Last { get; private set; }

	public string title { get; private set; }
	public string message { get; private set; }

	public static AndroidMessage Create(string title, string message)
	{
		AndroidMessage box = new GameObject("AndroidMessage").AddComponent<AndroidMessage>();
		box.title = title;
		box.message = message;
		Last = box;
		return box;
	}
}

public class IOSDialog : UnionAssets.FLE.EventDispatcher
{
}

public static class AN_PoupsProxy
{
	/// <summary>Opens the store page at url (through the engine's Application.OpenURL).</summary>
	public static void OpenAppRatePage(string url)
	{
		Application.OpenURL(url);
	}
}

public static class IOSNativeUtility
{
	/// <summary>There is no app store here: the call is logged and nothing opens.</summary>
	public static void RedirectToAppStoreRatingPage()
	{
		Debug.Log("[IOSNativeUtility] No app store on this machine: the rating page is not opened");
	}
}
