using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using static ObvoVan.Gem;

/// <summary>
/// Screen controller; it contents the show and hide animations of the screens and its overlay (UI messages and the popup of invitation).
/// </summary>
[RequireComponent (typeof(CanvasGroup))]
public class UIControllerBase : MonoBehaviour
{
	/// <summary>
	/// The UI to show system messages.
	/// </summary>
	public UIMessageDisplayer UIMessageInfo;

	/// <summary>
	/// Popup message to show the incoming games with other contacts (friends) and our objective with these games.
	/// </summary>
	public PopupPlayerChallenge PopupPlayerChallenge;

	/// <summary>
	/// Flag to indicate if the invitation status has been setted in the extended class.
	/// </summary>
	protected bool m_hasInitPopupPlayerChallenge;

	/// <summary>
	/// Gets the achievement notif.
	/// </summary>
	/// <value>The achievement notif.</value>
	public AchievementNotif AchievementNotif
	{
		// This returns null when Main or its persistent UI is missing, and callers must check for
		// that.
		get { return Main.HasInstance && Main.instance.PersistentUI != null ? Main.instance.PersistentUI.AchievementNotif : null; }
	}

	//============================================================================
	// public methods
	//============================================================================

	/// <summary>
	/// Inits the pooad player challenge
	/// </summary>
	public virtual void Start()
	{
		// Subclasses overriding Start must call the base so that the challenge popup is wired.
		this.InitPopupPlayerChallenge();
	}

	/// <summary>
	/// Inits the UI
	/// </summary>
	public virtual void Init()
	{
		// Override method
	}

	/// <summary>
	/// Cleans all the signals and elements of the UI and the time related within the controller
	/// </summary>
	public virtual void OnDestroy()
	{
		// Main may already be destroyed during shutdown, so every access is guarded.
		if (Main.HasInstance && Main.instance.Player != null)
		{
			Main.instance.Player.SignalOnInvitedGamesChange -= this._onInvitedGamesChange;
			if (Main.instance.Player.Achievements != null)
			{
				Main.instance.Player.Achievements.SignalOnNewAchievement -= this._onNotifyNewAchievement;
			}
		}

		if (this.PopupPlayerChallenge !=null)
		{
			this.PopupPlayerChallenge.SignalOnHide -= this._onHidePopupPlayerChallenge;
		}

		this.UIMessageInfo = null;
		this.PopupPlayerChallenge = null;
	}

	/// <summary>
	/// Callback to show the achievement 
	/// </summary>
	public virtual void OnEnable()
	{
		// The screen subscribes only when a notification UI exists to show achievements, and the
		// subscription is paired with the removal in OnDisable.
		if (this.AchievementNotif != null
			&& Main.HasInstance
			&& Main.instance.Player != null
			&& Main.instance.Player.Achievements != null)
		{
			Main.instance.Player.Achievements.SignalOnNewAchievement += this._onNotifyNewAchievement;
		}
	}

	/// <summary>
	/// Callback to remove the achievement
	/// </summary>
	public virtual void OnDisable()
	{
		if (Main.HasInstance && Main.instance.Player != null && Main.instance.Player.Achievements != null)
		{
			Main.instance.Player.Achievements.SignalOnNewAchievement -= this._onNotifyNewAchievement;
		}
	}

	/// <summary>
	/// Move an UI screen over the others, to the foreground or hollow them; in this case we deactivate the button clicks.
	/// </summary>
	/// <param name="active">If set to <c>true</c> active.</param>
	public void ManageRaycasts(bool active)
	{
		// DEV: Standalone screens and overlays
		CanvasGroup screenBackground = this.GetComponent<CanvasGroup>();
		// The RequireComponent attribute adds a CanvasGroup when the component is added, so
		// normally it exists; blocksRaycasts false lets clicks pass through to the screens behind.
		if (screenBackground != null)
		{
			screenBackground.blocksRaycasts = active;
		}
	}

	/// <summary>
	/// Inits the pooad player challenge; popup to show the challenges user has incoming
	/// </summary>
	public void InitPopupPlayerChallenge()
	{
		// The flag stops a second subscription when this is called again after Start.
		if (!this.m_hasInitPopupPlayerChallenge && this.PopupPlayerChallenge != null)
		{
			// Check invited games
			Main.instance.Player.SignalOnInvitedGamesChange += this._onInvitedGamesChange;
			// The invited games are checked once right away, so challenges that arrived before
			// this screen opened still show.
			this._onInvitedGamesChange(Main.instance.Player.InvitedGames);

			this.m_hasInitPopupPlayerChallenge = true;
		}
	}

	/// <summary>
	/// Removes the signals of the popup player challenge
	/// </summary>
	public void RemoveSignalPopupPlayerChallenge()
	{
		// This does nothing unless InitPopupPlayerChallenge ran, and the flag is reset so the
		// popup can be set up again.
		if (this.m_hasInitPopupPlayerChallenge)
		{
			// Check invited games
			Main.instance.Player.SignalOnInvitedGamesChange -= this._onInvitedGamesChange;

			if (this.PopupPlayerChallenge != null)
			{
				this.PopupPlayerChallenge.SignalOnHide -= this._onHidePopupPlayerChallenge;
			}

			this.m_hasInitPopupPlayerChallenge = false;
		}
	}

	//============================================================================
	// protected methods
	//============================================================================

	/// <summary>
	/// Callback to observer the other invited user games and add the popup to show the incoming challenges
	/// </summary>
	/// <param name="invitedGames">List of the invited user games.</param>
	protected void _onInvitedGamesChange(List<NotifyInvitedGameDTO> invitedGames)
	{
		if (this.PopupPlayerChallenge != null && this.PopupPlayerChallenge.gameObject.activeSelf)
		{
			// When the popup is already open, a change that removes or replaces the shown first
			// invitation makes the popup report it as rescinded; no new popup is opened.
			if (invitedGames == null || invitedGames.Count == 0 || invitedGames[0] != this.PopupPlayerChallenge.NotifyInvitedGameDTO)
			{
				this.PopupPlayerChallenge.InvitationWasRescinded();
			}
			return;
		}

		// no invited games, nothing to show
		if (invitedGames == null || invitedGames.Count == 0)
		{
			return;
		}

		// we can't show the popup dialog now
		if (!PlayerSave.Get().HasPlayedTuto)
		{
			// Challenges are held back until the tutorial has been played.
			return;
		}


		this._showPopupPlayerChallenge(invitedGames[0]);
	}

	/// <summary>
	/// Callback to hide the incoming challenges popup.
	/// </summary>
	protected void _onHidePopupPlayerChallenge()
	{
		// This unsubscribes first so the same handler is never attached twice, then shows the next
		// pending invitation in the queue.
		this.PopupPlayerChallenge.SignalOnHide -= this._onHidePopupPlayerChallenge;
		if (Main.instance.Player.InvitedGames != null && Main.instance.Player.InvitedGames.Count > 0)
		{
			this._showPopupPlayerChallenge(Main.instance.Player.InvitedGames[0]);
		}
	}

	/// <summary>
	/// Shows the invited challenges popup.
	/// </summary>
	/// <param name="invitedGame">Invited game.</param>
	protected void _showPopupPlayerChallenge(NotifyInvitedGameDTO invitedGame)
	{
		if (this.PopupPlayerChallenge == null)
		{
			return;
		}

		// Update the popup with the details of user invites
		this.PopupPlayerChallenge.NotifyInvitedGameDTO = invitedGame;
		// It subscribes once per show, and _onHidePopupPlayerChallenge removes the handler on
		// hide.
		this.PopupPlayerChallenge.SignalOnHide += this._onHidePopupPlayerChallenge;
		this.PopupPlayerChallenge.Show(0f, false);
	}

	/// <summary>
	/// Notifies when new achievement is detected in the server and shows the popup.
	/// </summary>
	/// <param name="progress">Type ID of achievement reached.</param>
	protected void _onNotifyNewAchievement(PlayerAchievement progress)
	{
		if (!Main.HasInstance || Main.instance.Player == null || Main.instance.Player.Achievements == null)
		{
			// The achievement signal can fire during shutdown, so this is checked again on every
			// call.
			Debug.LogError("[" + this + "] Can't show the achievement notification, as one of the objects along the way to Main.instance.Player.Achievements is null");
			return;
		}

		if (this.AchievementNotif == null)
		{
			Debug.LogError("[" + this + "] Can't show the achievement notification, as our AchievementNotif property is null");
			return;
		}

		// A progress value whose type has no game achievement is logged and dropped.
		GameAchievement gameAchievement = Main.instance.Player.Achievements.GetGameAchievement(progress.Type);
		if (gameAchievement == null)
		{
			Debug.LogError("[" + this + "] Can't show the achievement notification, as we can't get the GameAchievement for type " + progress.Type);
			return;
		}

		this.AchievementNotif.AddAchievement(gameAchievement, progress);
	}
}
