using UnityEngine;

/// <summary>
/// The different screens depending if we have two o one UICamera; UIPhoneController and UITabController.
/// </summary>
public class UIControllerManager : MonoBehaviour
{
	/// <summary>
	/// The screen UI in a Phone size (one UICamera and reference resolution).
	/// </summary>
	public UIControllerBase UIPhoneController;

	/// <summary>
	/// The screen UI in a Tablet size (two UICamera and different reference resolution).
	/// </summary>
	public UIControllerBase UITabController;

	/// <summary>
	/// Callback to start the object.
	/// </summary>
	public void Start()
	{
	}

	/// <summary>
	/// Destroys the instance.
	/// </summary>
	public void OnDestroy()
	{
		// Only the references are cleared; the controllers themselves are not destroyed here.
		this.UIPhoneController= null;
		this.UITabController=null;
	}
}
