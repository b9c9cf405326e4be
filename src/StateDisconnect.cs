using UnityEngine;

/**
 * State to handle our disconnecting, which involves showing a message about what happened, then going to the appropriate state afterwards.
 */
using ObvoVan;
using System;

/// <summary>
/// Shows why the connection dropped, blocks input while it does, and waits for both the message to
/// hide and the socket to close before changing state.
/// </summary>
public class StateDisconnect : State {
	#region Public Variables
	// Our reason for disconnecting (MUST be set before this state is called)
	public CDisconnectReason DisconnectReason;
	#endregion

	#region Private Variables
	// Whether or not raycasts were active when we started the state
	private Boolean m_prevRaycastsActive;

	// Our next state we're moving on to
	private String m_nextState;

	// Bools that control whether or not we can move on
	private Boolean m_canMoveOn;

	// Whether or not we should show the disconnect message
	private Boolean m_shouldShowMessage;
	#endregion

	#region Constructor
	public StateDisconnect() : base(StateNames.STATE_DISCONNECT) { }
	#endregion

	#region State Methods
	public override void Update() {
		// Wait till we're actually disconnected, then move on to the next state
		if(m_canMoveOn && m_nextState != null) {
			// Each link is checked because this can run during teardown, when the connection
			// objects may already be gone.
			Boolean isConnected = Gem.HasInstance && Gem.Catapult != null && Gem.Catapult.IsConnected;
			// Waiting for FSM.NextState to be null stops a second ChangeState while a switch is
			// already underway.
			if(!isConnected && FSM.NextState == null) {		// Make sure we're not currently switching states
				FSM.ChangeState(m_nextState);
			}
		}
	}

	public override void Begin(System.Object arg = null) {
		// Set our vars
		m_nextState = (arg is String) ? (String)arg : null;
		m_shouldShowMessage = true;

		// Make sure raycasts aren't active
		m_prevRaycastsActive = Main.instance.AreRaycastsActive;
		if(m_prevRaycastsActive) {
			Main.instance.ManageRaycasts(false);
		}

		// If we're here on startup, don't show the message
		TimeSpan sinceStart = DateTime.Now - Main.instance.AwakeTime;
		// Within the first second after Awake, or when reconnecting, the player sees no message.
		if(sinceStart.TotalSeconds <= 1.0f || DisconnectReason == CDisconnectReason.RECONNECTING) {
			m_shouldShowMessage = false;
		}

		// Set the message to show (or nothing)
		String msg;
		// If we ended our connection due to maintenance, show that
		if(DisconnectReason == CDisconnectReason.MAINTENANCE) {
			msg = Gem.Localise.Get(LocaliseConstants.CATAPULT_MAINTENANCE);
		} else if(DisconnectReason == CDisconnectReason.CLIENT_CONFLICT) {
			msg = Gem.Localise.Get(LocaliseConstants.CATAPULT_CLIENT_CONFLICT);
		}
		// Otherwise show a generic disconnect
		else {
			msg = Gem.Localise.Get(LocaliseConstants.CATAPULT_DISCONNECT);
		}

		// Show a message unless we're specified otherwise
		float msgTime = 4.0f;
		if(DisconnectReason == CDisconnectReason.BACKGROUND_DURING_GAME) {
			m_shouldShowMessage = false;
			msgTime = 0.0f;				// Modified so that the message saying "app not connected" (where game is still active) isn't shown
		}
		if(m_shouldShowMessage) {
			// When a message shows, moving on waits for its hide callback; with no message
			// displayer it would never fire, so moving on is allowed at once.
			m_canMoveOn = false;

			// Show the message in UI
			UIControllerBase uiController = Main.instance.CurrUIController;
			UIMessageDisplayer uiMessageInfo = (uiController != null) ? uiController.UIMessageInfo : null;
			if(uiMessageInfo != null) {
				Boolean shouldShowAsError = DisconnectReason == CDisconnectReason.CLIENT_CONFLICT;
				if(uiMessageInfo.IsShowing) {
					uiMessageInfo.HideImmediately(true, true);		// We need this so that we kill any delays (so that the removal of the alert auto removal doesn't happen)
				}
				uiMessageInfo.SignalOnHide += _onMsgHide;
				uiMessageInfo.Show(msg, msgTime, shouldShowAsError);
			} else {
				m_canMoveOn = true;
			}
		} else {
			m_canMoveOn = true;
		}

		// Disconnect from Catapult if we're still connected (this triggers us to move on)
		if(Gem.Catapult != null && Gem.Catapult.IsConnected) {
			// The reason is passed along so the server side knows the cause; Update then waits
			// until IsConnected turns false.
			Gem.Catapult.Disconnect(DisconnectReason);
		}

		// Clear out our player save, since we got disconnected for being logged in somewhere else
		if(DisconnectReason == CDisconnectReason.CLIENT_CONFLICT && Main.HasInstance && Main.instance.Player != null && Main.instance.Player.IsFacebookUser) {
			// Dropped for a login elsewhere, the saved Facebook data is cleared so this device
			// does not log straight back in.
			PlayerSave.Get().Clear();
		}
	}

	public override void End() {
		// Clear our messaging
		if(Main.HasInstance) {
			if(Main.instance.CurrUIController != null && Main.instance.CurrUIController.UIMessageInfo != null) {
				Main.instance.CurrUIController.UIMessageInfo.SignalOnHide -= _onMsgHide;
			}

			// Bring back raycasts
			if(m_prevRaycastsActive) {
				Main.instance.ManageRaycasts(true);
			}
		}

		// Clear our vars
		DisconnectReason = CDisconnectReason.NONE;
		m_shouldShowMessage = false;
	}
	#endregion

	#region Private Methods
	/** Called once our message has finished hiding. */
	private void _onMsgHide() {
		m_canMoveOn = true;
	}

	#endregion
}
