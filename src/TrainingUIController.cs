using UnityEngine;
using UnityEngine.UI;
using static ObvoVan.Gem;
/// <summary>
/// The screen of training; it shows the title and handles the back button to leave the training.
/// </summary>
public class TrainingUIController : MonoBehaviour
{
	//============================================================================
	// public
	//============================================================================

	/// <summary>
	/// The text mini title
	/// </summary>
	public Text TxtTitle;

	/// <summary>
	/// The back home button
	/// </summary>
	public Button BtnBackHome;

	//============================================================================
	// public methods
	//============================================================================

	/// <summary>
	/// Inits the UI with the title and the callback of the back button.
	/// </summary>
	public void Start()
	{
		// Localise
		if (this.TxtTitle != null)
		{
			this.TxtTitle.text = Localise.Get(LocaliseConstants.HOME_TRAINING);
		}

		if (this.BtnBackHome != null)
		{
			this.BtnBackHome.onClick.AddListener(this._onClickBackHome);
		}
	}

	/// <summary>
	/// Callback when this instance is destroyed
	/// </summary>
	public void OnDestroy()
	{
		// All listeners on the button are removed, including any that were added elsewhere.
		if (this.BtnBackHome != null && this.BtnBackHome.onClick != null)
		{
			this.BtnBackHome.onClick.RemoveAllListeners();
		}

		this.TxtTitle = null;
		this.BtnBackHome = null;
	}

	/// <summary>
	/// Callback of update to detect the input key of the back button in the phone and process the result
	/// </summary>
	public void Update()
	{
		// On Android the back key is reported as Escape, so the hardware button leaves training
		// just like the on-screen button.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			this._onClickBackHome();
		}
	}

	//============================================================================
	// private methods
	//============================================================================

	/// <summary>
	/// Callback of the back button.
	/// </summary>
	private void _onClickBackHome()
	{
		SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK, 1f);
		// Leaving counts as a withdrawal, and Escape can trigger it on every frame that it is
		// pressed.
		Main.instance.Player.QuitGame(EndGameReason.WITHDRAW);
	}
}
