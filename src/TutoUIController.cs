using UnityEngine;
using UnityEngine.UI;
using static ObvoVan.Gem;
/// <summary>
/// Tutorial screen controller; it contents the show and hide animations of the messages (UI instructions and UI system messages) and the hand.
/// </summary>
public class TutoUIController : MonoBehaviour
{
	//============================================================================
	// public
	//============================================================================

	/// <summary>
	/// Title (mini) of the instruction text
	/// </summary>
	public Text TxtTitle;
	/// <summary>
	/// The background of the three lines text instruction.
	/// </summary>
	public RectTransform BGInstructions;
	/// <summary>
	/// The three lines text instruction.
	/// </summary>
	public Text TxtInstructions;

	/// <summary>
	/// The arrow of the instruction text to move.
	/// </summary>
	public Image ImgArrow;

	/// <summary>
	/// The hand tutorial object to detect the status and manage animation, in this script we control its rotation, the hand object is controlled by the MatchController object
	/// </summary>
	public TutoHand TutoHand;

	/// <summary>
	/// The background of the two lines text instruction and the start button
	/// </summary>
	public RectTransform BGStartInstructions;

	/// <summary>
	/// The two lines text instruction and the start button
	/// </summary>
	public Text TxtStartInstructions;

	/// <summary>
	/// The button to start button and hide all UI (Mini tuto)
	/// </summary>
	public Button BtnStartTuto;

	/// <summary>
	/// The text of the start button
	/// </summary>
	public Text TxtBtnStartTuto;

	/// <summary>
	/// Signal to activate the callback on click to start tuto button
	/// </summary>
	public event SignalOnStartHandler SignalOnStart;


	/// <summary>
	/// Gets a value indicating whether the is active instructions.
	/// </summary>
	/// <value><c>true</c> if is active instructions; otherwise, <c>false</c>.</value>
	public bool AreInstructionsActive
	{
		get	{
			// This returns false when the instructions background is unassigned, not only when it
			// is hidden.
			return this.BGInstructions != null && this.BGInstructions.gameObject.activeSelf;
		}
	}

	//============================================================================
	// public methods
	//============================================================================

	/// <summary>
	/// Adds a listener to button start
	/// </summary>
	public void Start()
	{
		// To the start button if the user hasn't played the tuto before
		if (this.BtnStartTuto != null)
		{
			this.BtnStartTuto.onClick.AddListener(this._onStartButtonClick);
		}
		else
		{
			Debug.LogError("[TutoUIController] We don't have the start button set, so we can't add a listener to it");
		}
	}

	/// <summary>
	/// Removes the signal to start
	/// </summary>
	public void OnDestroy()
	{
		// Clearing the event drops every subscriber, so nothing fires after destruction.
		this.SignalOnStart = null;

		if (this.BtnStartTuto != null && this.BtnStartTuto.onClick != null)
		{
			// Only this class's own listener is removed, and any other listener on the button is
			// left in place.
			this.BtnStartTuto.onClick.RemoveListener(this._onStartButtonClick);
		}
		this.TxtTitle = null;
		this.BGInstructions = null;
		this.TxtInstructions = null;
		this.ImgArrow = null;

		this.TutoHand = null;

		this.BGStartInstructions = null;
		this.TxtStartInstructions = null;
		this.BtnStartTuto = null;
		this.TxtBtnStartTuto = null;
	}

	//============================================================================
	// private methods
	//============================================================================

	/// <summary>
	/// Callback to call the signal to start.
	/// </summary>
	private void _onStartButtonClick()
	{
		SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK, 1f);

		// A click with no subscriber only plays the click sound.
		if (this.SignalOnStart != null)
		{
			this.SignalOnStart();
		}
	}

	//============================================================================
	// delegates
	//============================================================================
	
	/// <summary>
	/// Defines the signal to initialize the space to start (tuto callback)
	/// </summary>
	public delegate void SignalOnStartHandler();
}
