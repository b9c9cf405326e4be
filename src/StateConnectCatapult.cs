/*
 * A state-machine state that logs the player in to the Catapult server and then hands over to
 * game-data loading. Begin reads a ConnectCatapultData argument and picks one way to authenticate:
 * a saved session, a Facebook ID and token, or registering a new account with a generated
 * password. Success arrives in _onPlayer, which stores the player, saves the key and session
 * token, syncs country and language and changes state. Failure arrives in _onCantConnect, which
 * shows a message and, for most errors, a reconnect button that restarts from Init.
 */
using System;

using UnityEngine;
using UnityEngine.Events;

using ObvoVan;
using static ObvoVan.Gem;

public class StateConnectCatapult : State
{
	/// <summary>
	/// Created on the first Begin and reused on later ones.
	/// </summary>
	private CConnectParams m_connectParams;
	
	private ConnectCatapultData m_data;
	
	private LoginUIController m_uiController; 

	public StateConnectCatapult() : base("ConnectCatapult") 
	{
	}

	override public void Destroy()
	{
		base.Destroy();

		if (m_connectParams != null)
			m_connectParams.Destroy();

		if (m_data != null)
			m_data.Destroy();

		m_connectParams = null;
		m_data = null;
	}
	
	override public void Begin(object arg = null)
	{
		//get the data
		m_data = arg as ConnectCatapultData;

		if (m_data == null)
		{
			Debug.LogError("[StateConnectCatapult] Can't start the StateConnectCatapult, as our arg (" + arg + ") isn't a ConnectCatapultData - moving to StateInit");
			FSM.ChangeState("Init");
			return;
		}

		//are we already connected? if so, this is a bit of a hack, but lets now just simulate us being logged in, etc
		if (Gem.Catapult.IsConnected && Main.instance.Player != null)
		{
			_onPlayer(Main.instance.Player);
			return;
		}

		//show we are connecting to catapult
		_showFeedbackMsg(Gem.Localise.Get(LocaliseConstants.CATAPULT_CONNECTING));
	
		if (m_connectParams == null)
			m_connectParams = new CConnectParams(CatapultConstants.GAME_ROOT_CONTEXT, CatapultConstants.IP, CatapultConstants.Ports);

		// The order sets the priority: a valid saved session wins over Facebook data, and
		// registration is used only when neither is present.
		if (m_data.IsSession)
		{
			PlayerSave t_playerSave = _getPlayerSave();

			Debug.Log("[StateConnectCatapult] Connecting using key " + t_playerSave.UserKey + " and a saved session token");
			m_connectParams.AuthUsingSession(t_playerSave.UserKey, t_playerSave.SessionToken);
		}
		else if (m_data.IsFacebook)
		{
			//Tracking
			Debug.Log("[StateConnectCatapult] Connecting using FB ID: " + m_data.FacebookID + " and an access token");
			Main.instance.Tracking.TrackLogin(true);

			m_connectParams.AuthUsingFacebook(m_data.FacebookID, m_data.FacebookAccessToken, null, null, true);
		}
		else
		{
			Debug.Log("[StateConnectCatapult] Connecting by registering a new account");
			
			//Tracking
			Main.instance.Tracking.TrackLogin(false);

			m_connectParams.AuthUsingRegister(null, CEntityUtil.GeneratePassword());
		}

		Main.instance.CatapultConnect.SignalOnPlayer += _onPlayer;
		Main.instance.CatapultConnect.SignalCantConnect += _onCantConnect;

		Main.instance.CatapultConnect.Connect(m_connectParams);
	}
	
	override public void End()
	{
		Main.instance.CatapultConnect.SignalOnPlayer -= _onPlayer;
		Main.instance.CatapultConnect.SignalCantConnect -= _onCantConnect;

		if (m_uiController != null)
			m_uiController.BtnReconnect.onClick.RemoveAllListeners();

		if (m_data != null)
			m_data.Destroy();

		m_data = null;
		m_uiController = null;
	}
	
	private void _onPlayer(Player player)
	{
		Debug.Log("[StateCatapultConnect] Connected to catapult; player: " + player);
		
		Main.instance.Player = player;

		//save the user session stuff
		PlayerSave t_playerSave = _getPlayerSave();

		// Saving the key and session token lets a later Begin take the session path instead of
		// registering again.
		t_playerSave.UserKey = player.Key;
		t_playerSave.UserGolfUID = player.GolfUID;
		t_playerSave.SessionToken = Main.instance.CatapultConnect.SessionToken;
		t_playerSave.Save();

		//tracking
		Main.instance.Tracking.TrackLinkID(Main.instance.Player.Key);

		//we are now loading game data from server
		_showFeedbackMsg(Gem.Localise.Get(LocaliseConstants.CATAPULT_DATAS_IS_LOADING));

		//update details if we ahve to
		_checkDetails(Main.instance.Player);

		//to to the next part, game data
		if(Main.instance.Player.IsFacebookUser)
		{
			// Facebook users go through ConnectFacebook first, with "GetGameData" passed as its
			// argument.
			FSM.ChangeState("ConnectFacebook", "GetGameData");
		}
		else
		{
			FSM.ChangeState("GetGameData");
		}
	}

	private void _checkDetails(Player player)
	{
		string t_currCountry = Main.instance.Country;
		string t_currLang = Main.instance.Lang;

		// The server update is sent only when country or language differ, and the local player is
		// changed first so that it matches.
		if (player.Country != t_currCountry || player.Language != t_currLang)
		{
			player.Country = t_currCountry;
			player.Language = t_currLang;

			Debug.Log("[StateConnectCatapult] Updating the player's country to " + t_currCountry + " and language to " + t_currLang);
			Main.instance.CatapultUser.UpdateDetails(t_currCountry, t_currLang);
		}
	}
	
	private void _onCantConnect(CConnectResponse response)
	{
		Debug.LogError("[StateConnectCatapult] Can't connect");

		if (Main.instance.CurrUIController is LoginUIController)
			m_uiController = (LoginUIController)Main.instance.CurrUIController;

		// An outdated client gets only the bad-version display, with no reconnect button.
		if (response == CConnectResponse.FAIL_BAD_VERSION_CLIENT_OLDER)
		{
			if (m_uiController != null)
				m_uiController.ShowBadVersionDisplayer();
		}
		else 
		{
			if (m_uiController != null)
			{
				m_uiController.BtnReconnect.onClick.AddListener(_onClickReconnect);
				m_uiController.ShowButtonReconnect(true);
			}

			if (response == CConnectResponse.FAIL_BAD_VERSION_CLIENT_NEWER || response == CConnectResponse.FAIL_SERVER_MAINTENANCE)
			{
				_showFeedbackMsg(Gem.Localise.Get(LocaliseConstants.CATAPULT_MAINTENANCE));
			}
			else if (response.IsAuthError())
			{
				PlayerSave t_playerSave = _getPlayerSave();

				string t_msg = Gem.Localise.Get(LocaliseConstants.CATAPULT_USER_LOGIN_ERROR);
				// The tag in the localised text is replaced with the saved GolfUID.
				t_msg = t_msg.Replace(LocaliseConstants.CATAPULT_USER_LOGIN_ERROR_TAG_ID, t_playerSave.UserGolfUID + string.Empty);
				_showFeedbackMsg(t_msg);
			}
			else
				_showFeedbackMsg(Gem.Localise.Get(LocaliseConstants.CATAPULT_GENERAL_ERROR));

			Main.instance.ManageRaycasts(true);
		}
	}

	private void _showFeedbackMsg(string msg)
	{
		// Messages show only in the login scene, where the current controller is cast to
		// LoginUIController.
		if (Scene.CurrSceneName == SceneNames.SCENE_LOGIN)
		{
			LoginUIController t_currUIController = (LoginUIController)Main.instance.CurrUIController;
			if (t_currUIController != null)
				t_currUIController.ShowText(msg);
		}
	}

	private void _onClickReconnect()
	{
		m_uiController.ShowButtonReconnect(false);
		FSM.ChangeState("Init");
	}

	/// <summary>
	/// Caches the loaded PlayerSave in m_data, so Begin, _onPlayer and _onCantConnect work on one
	/// instance; when m_data is null, a fresh one is loaded on each call.
	/// </summary>
	private PlayerSave _getPlayerSave()
	{
		if (m_data == null)
			return PlayerSave.Get();

		if (m_data.PlayerSave == null)
			m_data.PlayerSave = PlayerSave.Get();

		return m_data.PlayerSave;
	}
}
