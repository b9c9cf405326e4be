/*
 * Drives the ranking screen: it wires the UI controller's buttons, fetches world, country, friends
 * or league rankings on demand through the ranking connection, and shows them. Each of the four
 * types is cached separately for the current and the last period, together with the main player's
 * own entry, so reselecting a tab or toggling back reuses the cached list instead of requesting it
 * again. Only one request runs at a time, guarded by m_isLoadingRanking. The response handler
 * files the result under the type it reports and the active mode, then renders it. End detaches
 * every listener and drops all caches, so each visit fetches afresh.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using static ObvoVan.Gem;

public class StateRanking : ObvoVan.State {
	private RankingUIController m_rankingUIController = null;

	/// <summary>
	/// Lists fetched for the current period, one per ranking type; null means not fetched yet,
	/// which is what makes the matching _onSelect method send a request.
	/// </summary>
	private List<PlayerRankingDTO> m_playersCurrentWorldRanking = null;
	private List<PlayerRankingDTO> m_playersCurrentCountryRanking = null;
	private List<PlayerRankingDTO> m_playersCurrentFriendsRanking = null;
	private List<PlayerRankingDTO> m_playersCurrentLeagueRanking = null;

	/// <summary>
	/// The same four caches for the last period, filled when m_isCurrentRanking is false at the
	/// time the response arrives.
	/// </summary>
	private List<PlayerRankingDTO> m_playersLastWorldRanking = null;
	private List<PlayerRankingDTO> m_playersLastCountryRanking = null;
	private List<PlayerRankingDTO> m_playersLastFriendsRanking = null;
	private List<PlayerRankingDTO> m_playersLastLeagueRanking = null;

	/// <summary>
	/// The main player's own entry for each cached list, stored beside it and passed with it to the
	/// UI.
	/// </summary>
	private PlayerRankingDTO m_mainPlayerCurrentWorldRanking = null;
	private PlayerRankingDTO m_mainPlayerCurrentCountryRanking = null;
	private PlayerRankingDTO m_mainPlayerCurrentFriendsRanking = null;
	private PlayerRankingDTO m_mainPlayerCurrentLeagueRanking = null;

	private PlayerRankingDTO m_mainPlayerLastWorldRanking = null;
	private PlayerRankingDTO m_mainPlayerLastCountryRanking = null;
	private PlayerRankingDTO m_mainPlayerLastFriendsRanking = null;
	private PlayerRankingDTO m_mainPlayerLastLeagueRanking = null;

	/// <summary>
	/// True from sending a request until _onGetPlayersRanking runs; while set, mode switches and
	/// tab selections return early so a second request cannot start.
	/// </summary>
	private bool m_isLoadingRanking = false;
	/// <summary>
	/// Set when a player who is not a Facebook user picks the friends tab and sees the connect
	/// prompt; the other tabs hide the prompt and clear it, and while it is set the mode switch is
	/// blocked.
	/// </summary>
	private bool m_wasInFriends = false;

	/// <summary>
	/// Chooses which of the two cache sets is read and written; End resets it to true so the next
	/// visit starts on the current period.
	/// </summary>
	private bool m_isCurrentRanking = true;
	private bool m_isFirstRankingLoaded = true;

	public StateRanking() : base("Ranking") {

	}

	/// <summary>
	/// Assumes the active UI controller is a RankingUIController, since the cast throws otherwise.
	/// After registering the listeners it opens the league tab with isFromClick false, so no click
	/// sound plays on entry.
	/// </summary>
	public override void Begin(object arg = null) {
		base.Begin(arg);

		SoundManager.PlayMusic(Main.instance.MainSounds.MUSIC_HOME, 0.8f);

		m_rankingUIController = (RankingUIController)Main.instance.CurrUIController;

		m_rankingUIController.Init();

		m_rankingUIController.BtnBack.onClick.AddListener(_onClickBack);
		// Both mode buttons share _onSwitchMode, which toggles the mode, so either button flips
		// it.
		m_rankingUIController.BtnLastRanking.onClick.AddListener(_onSwitchMode);
		m_rankingUIController.BtnCurrentRanking.onClick.AddListener(_onSwitchMode);

		m_rankingUIController.BtnRankingWorld.onClick.AddListener(() => _onSelectWorldRanking());
		m_rankingUIController.BtnRankingCountry.onClick.AddListener(() => _onSelectCountryRanking());
		m_rankingUIController.BtnRankingFriends.onClick.AddListener(() => _onSelectFriendsRanking());
		m_rankingUIController.BtnRankingLeague.onClick.AddListener(() => _onSelectLeagueRanking());

		// The connect button gets a listener only for non-Facebook users, and only if the
		// controller provides the button.
		if(!Main.instance.Player.IsFacebookUser && m_rankingUIController.BtnFacebookConnect != null) {
			m_rankingUIController.BtnFacebookConnect.onClick.AddListener(_onClickToFacebookBtn);
		}

		_onSelectLeagueRanking(false);
	}

	public override void End() {
		m_isCurrentRanking = true;

		if(m_rankingUIController != null) {
			m_rankingUIController.BtnBack.onClick.RemoveAllListeners();
			m_rankingUIController.BtnLastRanking.onClick.RemoveAllListeners();
			m_rankingUIController.BtnCurrentRanking.onClick.RemoveAllListeners();

			m_rankingUIController.BtnRankingWorld.onClick.RemoveAllListeners();
			m_rankingUIController.BtnRankingCountry.onClick.RemoveAllListeners();
			m_rankingUIController.BtnRankingFriends.onClick.RemoveAllListeners();
			m_rankingUIController.BtnRankingLeague.onClick.RemoveAllListeners();

			if(m_rankingUIController.BtnFacebookConnect != null) {
				m_rankingUIController.BtnFacebookConnect.onClick.RemoveAllListeners();
			}
		}

		// Detaching the response handler means a request still in flight no longer reaches this
		// state after it ends.
		_clearCatapultSignals();

		m_rankingUIController = null;

		m_playersCurrentWorldRanking = null;
		m_playersCurrentFriendsRanking = null;
		m_playersCurrentCountryRanking = null;
		m_playersCurrentLeagueRanking = null;

		m_playersLastWorldRanking = null;
		m_playersLastFriendsRanking = null;
		m_playersLastCountryRanking = null;
		m_playersLastLeagueRanking = null;

		m_mainPlayerCurrentWorldRanking = null;
		m_mainPlayerCurrentCountryRanking = null;
		m_mainPlayerCurrentFriendsRanking = null;
		m_mainPlayerCurrentLeagueRanking = null;

		m_mainPlayerLastWorldRanking = null;
		m_mainPlayerLastCountryRanking = null;
		m_mainPlayerLastFriendsRanking = null;
		m_mainPlayerLastLeagueRanking = null;

		m_isLoadingRanking = false;
		m_wasInFriends = false;

		m_isFirstRankingLoaded = false;
	}

	public override void Update() {
		// Escape acts as the back button.
		if(Input.GetKeyDown(KeyCode.Escape)) {
			_onClickBack();
		}
	}
#region catapult
	/// <summary>
	/// Every subscribe is preceded by this unsubscribe, so at most one copy of the handler is
	/// attached and each response is handled once. The HasInstance check lets this run even when
	/// Main is gone.
	/// </summary>
	private void _clearCatapultSignals() {
		if(Main.HasInstance && Main.instance.CatapultRanking != null) {
			Main.instance.CatapultRanking.SignalOnGetPlayersRanking -= new RankingCatapultConnection.SignalOnGetPlayersRankingHandler(_onGetPlayersRanking);
		}
	}
#endregion
#region event
	private void _onClickBack() {
		SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK);

		if(m_rankingUIController != null) {
			// Removing the listener stops repeated taps from calling this again. The
			// IsChangingScene check covers Escape presses, which bypass the button.
			m_rankingUIController.BtnBack.onClick.RemoveAllListeners();
		}

		if(!Scene.IsChangingScene) {
			Scene.ChangeScene("Home");
		}
	}

	private void _onSwitchMode() {
		//  don't switch mode if we're currently loading ranking
		if(m_isLoadingRanking) {
			return;
		}

		//  don't switch mode if we were in friends ranking but the player hasn't connected to facebook
		if(m_wasInFriends && !Main.instance.Player.IsFacebookUser) {
			return;
		}

		SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK);

		// Example: on the world tab in current mode, a switch sets the flag to false, and
		// _manageUIRankingType reloads the world tab from m_playersLastWorldRanking, fetching it
		// if that is still null.
		m_isCurrentRanking = !m_isCurrentRanking;

		// Both mode buttons are made non-interactable here, and nothing in this class sets them
		// back.
		m_rankingUIController.BtnCurrentRanking.interactable = false;
		m_rankingUIController.BtnLastRanking.interactable = false;

		_manageUIRankingType(false);
	}

	/// <summary>
	/// Called by the ranking connection when a requested ranking arrives. The handler unsubscribes
	/// itself first, so a later request must subscribe again.
	/// </summary>
	private void _onGetPlayersRanking(RankingDTO rankingDTO, RankingType rankingType) {
		//  remove all the callbacks
		_clearCatapultSignals();

		List<PlayerRankingDTO> playersToShow = null;
		PlayerRankingDTO mainPlayer = null;

		// When the DTO, its list or its main player is missing, nothing is cached and
		// playersToShow stays null, so _initRankingUI only logs a warning. The loading flag is
		// still cleared below, so the player can retry.
		if(rankingDTO == null || rankingDTO.players == null || rankingDTO.mainPlayer == null) {
			Debug.LogError("[StateRanking._onGetPlayersRanking] Error when we get rankingDTO from last ranking event, the rankingDTO is null:" + (rankingDTO == null) + " or it's the list of players is null:" + (rankingDTO != null && rankingDTO.players == null) + " or it's the main player is null:" + (rankingDTO != null && rankingDTO.mainPlayer == null));
		} else {
			// Sorts in place using the element type's own ordering, so lists are cached already
			// sorted.
			rankingDTO.players.Sort();

			playersToShow = rankingDTO.players;
			mainPlayer = rankingDTO.mainPlayer;

			// The main player's picture, level and display nickname are overwritten with the local
			// profile's values.
			if(Main.HasInstance && Main.instance.Player != null) {
				mainPlayer.ImageURL = Main.instance.Player.ImageURL;
				mainPlayer.Level = Main.instance.Player.CurrLevel;
				mainPlayer.GolfNickname = PlayerNicknameUtil.GetNicknameForDisplay(Main.instance.Player);
			}

			// The result is filed by the reported type and the current mode. A type outside these
			// four is still rendered but not cached.
			if(rankingType == RankingType.WORLD) {
				if(m_isCurrentRanking) {
					m_playersCurrentWorldRanking = playersToShow;
					m_mainPlayerCurrentWorldRanking = mainPlayer;
				} else {
					m_playersLastWorldRanking = playersToShow;
					m_mainPlayerLastWorldRanking = mainPlayer;
				}
			} else if(rankingType == RankingType.COUNTRY) {
				if(m_isCurrentRanking) {
					m_playersCurrentCountryRanking = playersToShow;
					m_mainPlayerCurrentCountryRanking = mainPlayer;
				} else {
					m_playersLastCountryRanking = playersToShow;
					m_mainPlayerLastCountryRanking = mainPlayer;
				}
			} else if(rankingType == RankingType.FRIENDS) {
				if(m_isCurrentRanking) {
					m_playersCurrentFriendsRanking = playersToShow;
					m_mainPlayerCurrentFriendsRanking = mainPlayer;
				} else {
					m_playersLastFriendsRanking = playersToShow;
					m_mainPlayerLastFriendsRanking = mainPlayer;
				}
			} else if(rankingType == RankingType.LEAGUE) {
				if(m_isCurrentRanking) {
					m_playersCurrentLeagueRanking = playersToShow;
					m_mainPlayerCurrentLeagueRanking = mainPlayer;
				} else {
					m_playersLastLeagueRanking = playersToShow;
					m_mainPlayerLastLeagueRanking = mainPlayer;
				}
			}
		}

		// Cleared before rendering, so a failed response does not leave the screen locked.
		m_isLoadingRanking = false;

		if(m_isFirstRankingLoaded) {
			m_isFirstRankingLoaded = false;
		}

		_initRankingUI(playersToShow, mainPlayer, rankingType);
	}

	private void _initRankingUI(List<PlayerRankingDTO> listToShow, PlayerRankingDTO mainPlayerRanking, RankingType rankingType) {
		if(listToShow == null || m_rankingUIController == null) {
			Debug.LogWarning("[StateRanking._initRankingUI] impossible to init the ranking cause the list to show is maybe null:" + (listToShow == null) + " or it's the ranking ui controller is null:" + (m_rankingUIController == null));

			return;
		}

		// Removes the previous rows before adding the new list with the mode, type and main player
		// entry.
		m_rankingUIController.Clear();
		m_rankingUIController.InitRankingPlayers(m_isCurrentRanking, rankingType, listToShow, mainPlayerRanking);
	}

	private void _onSelectWorldRanking(bool isFromClick = true) {
		// Leaving friends hides the Facebook prompt before the loading check, so the prompt is
		// hidden even when the selection is then ignored.
		if(m_wasInFriends) {
			m_rankingUIController.ActiveFacebookConnect(false);
			m_wasInFriends = false;
		}

		if(isFromClick) {
			SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK);
		}

		if(m_isLoadingRanking == true) {
			Debug.LogWarning("[StateRanking._onSelectWorldRanking] we're actually on loading ranking so we don't try to load an other ranking");

			return;
		}

		// Marks the tab, then shows the cached list; if the list is null, it subscribes and sends
		// a request, and the answer comes later through _onGetPlayersRanking.
		m_rankingUIController.SelectRanking(RankingType.WORLD);

		List<PlayerRankingDTO> playersToShow = (m_isCurrentRanking) ? m_playersCurrentWorldRanking : m_playersLastWorldRanking;
		PlayerRankingDTO mainPlayer = (m_isCurrentRanking) ? m_mainPlayerCurrentWorldRanking : m_mainPlayerLastWorldRanking;
		if(playersToShow == null) {
			_clearCatapultSignals();
			Main.instance.CatapultRanking.SignalOnGetPlayersRanking += new RankingCatapultConnection.SignalOnGetPlayersRankingHandler(_onGetPlayersRanking);

			m_isLoadingRanking = true;

			Main.instance.CatapultRanking.GetWorldRanking(m_isCurrentRanking);
		} else {
			_initRankingUI(playersToShow, mainPlayer, RankingType.WORLD);
		}
	}

	/// <summary>
	/// Same flow as the world tab; the request carries the mode and the country code from
	/// Main.instance.Country.
	/// </summary>
	private void _onSelectCountryRanking(bool isFromClick = true) {
		if(m_wasInFriends) {
			m_rankingUIController.ActiveFacebookConnect(false);
			m_wasInFriends = false;
		}

		if(isFromClick) {
			SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK);
		}

		if(m_isLoadingRanking == true) {
			Debug.LogWarning("[StateRanking._onSelectCountryRanking] we're actually on loading ranking so we don't try to load an other ranking");

			return;
		}

		m_rankingUIController.SelectRanking(RankingType.COUNTRY);

		List<PlayerRankingDTO> playersToShow = (m_isCurrentRanking) ? m_playersCurrentCountryRanking : m_playersLastCountryRanking;
		PlayerRankingDTO mainPlayer = (m_isCurrentRanking) ? m_mainPlayerCurrentCountryRanking : m_mainPlayerLastCountryRanking;
		if(playersToShow == null) {
			_clearCatapultSignals();
			Main.instance.CatapultRanking.SignalOnGetPlayersRanking += new RankingCatapultConnection.SignalOnGetPlayersRankingHandler(_onGetPlayersRanking);

			m_isLoadingRanking = true;

			CountryRankingDTO dto = new CountryRankingDTO();
			dto.IsCurrentRanking = m_isCurrentRanking;
			dto.CountryCode = Main.instance.Country; 
			Main.instance.CatapultRanking.GetCountryRanking(dto);
		} else {
			_initRankingUI(playersToShow, mainPlayer, RankingType.COUNTRY);
		}
	}

	private void _onSelectFriendsRanking(bool isFromClick = true) {
		if(isFromClick) {
			SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK);
		}

		// A non-Facebook player gets the connect prompt and no request. This check comes before
		// the loading check, and SelectRanking is skipped, so the previously selected tab stays
		// marked.
		if(!Main.instance.Player.IsFacebookUser) {
			m_rankingUIController.ActiveFacebookConnect(true);

			m_wasInFriends = true;

			return;
		}

		if(m_isLoadingRanking == true) {
			Debug.LogWarning("[StateRanking._onSelectFriendsRanking] we're actually on loading ranking so we don't try to load an other ranking");

			return;
		}

		m_rankingUIController.SelectRanking(RankingType.FRIENDS);

		List<PlayerRankingDTO> playersToShow = (m_isCurrentRanking) ? m_playersCurrentFriendsRanking : m_playersLastFriendsRanking;
		PlayerRankingDTO mainPlayer = (m_isCurrentRanking) ? m_mainPlayerCurrentFriendsRanking : m_mainPlayerLastFriendsRanking;
		if(playersToShow == null) {
			_clearCatapultSignals();
			Main.instance.CatapultRanking.SignalOnGetPlayersRanking += new RankingCatapultConnection.SignalOnGetPlayersRankingHandler(_onGetPlayersRanking);

			m_isLoadingRanking = true;

			FriendsRankingDTO dto = new FriendsRankingDTO();
			dto.IsCurrentRanking = m_isCurrentRanking;
			// Request keys come from installed social friends, then non-social friends; duplicates
			// are not removed here.
			List<string> friends = new List<string>();
			foreach(UserDTO friend in Main.instance.Player.Friends.AllSocialFriendsInstalled) {
				friends.Add(friend.Key);
			}
			foreach(UserDTO friend in Main.instance.Player.Friends.AllNonSocialFriends) {
				friends.Add(friend.Key);
			}
			dto.AddFriendsKey(friends);

			Main.instance.CatapultRanking.GetFriendsRanking(dto);
		} else {
			_initRankingUI(playersToShow, mainPlayer, RankingType.FRIENDS);
		}
	}

	/// <summary>
	/// The default tab, which Begin opens with isFromClick false.
	/// </summary>
	private void _onSelectLeagueRanking(bool isFromClick = true) {
		if(m_wasInFriends) {
			m_rankingUIController.ActiveFacebookConnect(false);
			m_wasInFriends = false;
		}

		if(isFromClick) {
			SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK);
		}

		if(m_isLoadingRanking == true) {
			Debug.LogWarning("[StateRanking._onSelectLeagueRanking] we're actually on loading ranking so we don't try to load an other ranking");

			return;
		}

		m_rankingUIController.SelectRanking(RankingType.LEAGUE);

		List<PlayerRankingDTO> playersToShow = (m_isCurrentRanking) ? m_playersCurrentLeagueRanking : m_playersLastLeagueRanking;
		PlayerRankingDTO mainPlayer = (m_isCurrentRanking) ? m_mainPlayerCurrentLeagueRanking : m_mainPlayerLastLeagueRanking;
		if(playersToShow == null) {
			_clearCatapultSignals();
			Main.instance.CatapultRanking.SignalOnGetPlayersRanking += new RankingCatapultConnection.SignalOnGetPlayersRankingHandler(_onGetPlayersRanking);

			m_isLoadingRanking = true;

			LeagueRankingDTO dto = new LeagueRankingDTO();
			dto.IsCurrentRanking = m_isCurrentRanking;
			Main.instance.CatapultRanking.GetLeagueRanking(dto);
		} else {
			_initRankingUI(playersToShow, mainPlayer, RankingType.LEAGUE);
		}
	}

	private void _onClickToFacebookBtn() {

		if(m_rankingUIController != null && m_rankingUIController.BtnFacebookConnect != null) {
			// Disabling the button blocks a second tap before the state changes to LinkToFacebook.
			m_rankingUIController.BtnFacebookConnect.interactable = false;
		}
		SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK);

		FSM.ChangeState("LinkToFacebook");
	}

	/// <summary>
	/// Reloads whichever tab the UI controller reports as current, as used after a mode toggle; an
	/// unlisted type does nothing.
	/// </summary>
	private void _manageUIRankingType(bool isFromClick = true) {
		RankingType currentRankingType = m_rankingUIController.CurrentRankingType;
		if(currentRankingType == RankingType.COUNTRY) {
			this._onSelectCountryRanking(isFromClick);
		} else if(currentRankingType == RankingType.FRIENDS) {
			this._onSelectFriendsRanking(isFromClick);
		} else if(currentRankingType == RankingType.WORLD) {
			this._onSelectWorldRanking(isFromClick);
		} else if(currentRankingType == RankingType.LEAGUE) {
			this._onSelectLeagueRanking(isFromClick);
		}
	}
#endregion
}
