using UnityEngine;

/**
 * State to get our game data (courses, products, achievements, leagues) and our hourly bonus
 */
using ObvoVan;
using System;

/// <summary>
/// Waits for two replies, game data and the hourly bonus, before rejoining a dropped game or moving
/// on; both flags must be set.
/// </summary>
public class StateGetGameData : State {
	#region Private Variables
	// Different bools that make sure we've gotten all events we need
	private Boolean m_gotGameData;
	private Boolean m_gotDailyBonus;
	#endregion

	#region Constructor
	public StateGetGameData() : base(StateNames.STATE_GET_GAME_DATA) { }
	#endregion

	#region State Methods
	public override void Destroy() {
		base.Destroy();

		// Calling End here ensures the game-load failure listener is removed even if End never
		// ran.
		End();
	}

	public override void Begin(System.Object arg = null) {
		// Call to get our game data
		m_gotDailyBonus = false;
		m_gotGameData = false;
		Gem.Catapult.Publish("com.obvovan.microgolfmulti.server.event.connect.GetGameData", null, _onGetGameData);
	}

	public override void End() {
		// With some broken connections, our listener gets removed before being executed.  So make sure to remove our listener so we can re-execute
		if(Main.HasInstance && Main.instance.Player != null) {
			Main.instance.Player.SignalOnGameLoadFail -= _onFailDroppedGameLoad;
		}
	}
	#endregion

	#region Catapult Callbacks
	/** Receives whether or not we should show our bonus. */
	private void _onGetDailyBonus(CEventDTO dto) {
		// Set that we've received our DailyBonus event
		m_gotDailyBonus = true;

		// Now check for our game data
		if(dto == null) {
			// A null dto means the bonus was not asked for, because the client-side time had not
			// elapsed.
			_checkForDroppedGame();
		} else {
			if(!dto.Validate<Boolean>(true, true)) {
				FSM.ChangeState(StateNames.STATE_ERROR, "[StateGetGameData] The dto (" + dto.Attachment + ") wasn't a GetDailyBonusDTO");
				return;
			}

			StateHome state = FSM.GetState<StateHome>();
			if(state != null) {
				// The bonus flag goes to StateHome so the home screen can show it later.
				state.ShoudShowBonus = (Boolean)dto.Attachment;
			}

			// Finally, check our dropped games
			_checkForDroppedGame();
		}
	}

	/** Reveives our server payload. */
	private void _onGetGameData(CEventDTO dto) {
		// Set that we've received our GetGameData event
		m_gotGameData = true;

		// Make sure our DTO is correct
		if(!dto.Validate<GetGameDataDTO>(true, true)) {
			FSM.ChangeState(StateNames.STATE_ERROR, "[StateGetGameData] The dto " + dto.Attachment + " wasn't a GetGameDataDTO");
			return;
		}
		GetGameDataDTO result = (GetGameDataDTO)dto.Attachment;

		// Update our in-game balance
		Main.instance.Player.Stats = result.PlayerStats;

		// Add in our other data from our result
		Gem.LocalDB.AddAll<Course>(result.Courses);
		Gem.LocalDB.AddAll<StoreProduct>(result.StoreProducts);
		Gem.LocalDB.AddAll<InGameProduct>(result.InGameProducts);
		Gem.LocalDB.AddAll<GameAchievement>(result.GameAchievements);

		// Sort our leagues by their ID, so that we look up the UI correctly when we see it
		result.Leagues.Sort(_sortByLeagueID);
		Gem.LocalDB.AddAll<League>(result.Leagues);

		// Pull out the other info from the result
		Int32 hourlyBonusMS = result.HourlyBonusMS;
		RankingUtil.CURR_LEAGUE_SEASON_NUM = result.CurrLeagueSeasonNum;
		RankingUtil.CURR_LEAGUE_SEASON_END = result.CurrLeagueSeasonEnd;
		if(result.PlayerAchievements != null && Main.instance.Player.Achievements != null) {
			Main.instance.Player.Achievements.SetPlayerAchievementsFromDict(result.PlayerAchievements);
		}

		// Set the current purchasing manager, now that it's saved in the db
		if(Main.HasInstance && Main.instance.Purchase == null) {
			// Only Android and iOS get a purchase manager; on other platforms Purchase stays null.
			if(Application.platform == RuntimePlatform.Android) {
				Main.instance.Purchase = new PurchaseManagerAndroid();
			} else if(Application.platform == RuntimePlatform.IPhonePlayer) {
				Main.instance.Purchase = new PurchaseManagerIOS();
			}
		}

		// If we're a Facebook user, and they've played a game, then set them as not needing a tutorial
		if(Main.instance.Player.IsFacebookUser) {
			PlayerSave save = PlayerSave.Get();
			if(!save.HasPlayedTuto && Main.instance.Player.Stats != null && Main.instance.Player.Stats.HasPlayedAGame) {
				Debug.Log("[StateGameData] The player is a Facebook player that has already played a game; setting them as having played the tutorial");
				save.HasPlayedTuto = true;
				save.Save();
			}
		}

		// Destroy our result, as it's been added to the LocalDB (and we don't need it anymore)
		result.Destroy();

		// Get our bonus, if it's the next hour
		_checkForDroppedGame();
		DateTime currTime = System.DateTime.UtcNow;
		// The current UTC time is truncated to the start of the hour. For example, 14:37 UTC
		// becomes 14:00 UTC.
		currTime = new DateTime(currTime.Year, currTime.Month, currTime.Day, currTime.Hour, 0, 0, DateTimeKind.Utc);
		Int64 currTimestamp = DateTimeExtensions.GetUTCFlashTimestamp(currTime);
		// The bonus is due once the last bonus time plus the interval has been reached. For
		// example, a last bonus at T with an interval of 3,600,000 ms is due from T+3,600,000.
		Boolean isBonusTime = ( (Main.instance.Player.LastHourlyBonusTS + hourlyBonusMS) <= currTimestamp);
		if(isBonusTime) {
			Gem.Catapult.Publish("com.obvovan.microgolfmulti.server.event.connect.AskForBonus", null, _onGetDailyBonus);
		} else {
			Debug.Log("[StateGetGameData] Not calling to get our daily bonus, as on the client, the time isn't up yet");
			_onGetDailyBonus(null);
		}
	}

	/** Checks to see if we've received all events and, if so, checks to see if we have a dropped game. */
	private void _checkForDroppedGame() {
		// Only move on if we've received all our events
		if(m_gotDailyBonus && m_gotGameData) {
			string droppedGameKey = Main.instance.Player.DroppedConnectionGameKey;

			// Automatically rejoin our game if we have one
			if(droppedGameKey != null) {
				String rejoinMsg = Gem.Localise.Get(LocaliseConstants.CATAPULT_REJOINING_DROPPED_GAME);
				_showFeedbackMsg(rejoinMsg);

				Debug.Log("[StateGetGameData] Trying to rejoin dropped game " + droppedGameKey);
				// Subscribed before RejoinGame so a load failure still leads to _moveOn; End
				// removes the subscription.
				Main.instance.Player.SignalOnGameLoadFail += _onFailDroppedGameLoad;
				Main.instance.Player.RejoinGame(droppedGameKey);
			} else {
				_moveOn();
			}
		}
		// Otherwise give some debugging info
		else {
			Debug.Log("[StateGetGameData] Can't move on just yet; not all events received. DailyBonus (" + m_gotDailyBonus + "), GameData (" + m_gotGameData + ")");
		}
	}

	/** Called when our dropped game couldn't be loaded. */
	private void _onFailDroppedGameLoad() {
		Debug.LogError("[StateGetGameData] Couldn't load our dropped game, just continuing");
		_moveOn();
	}

	/** Moves us on to the next state. */
	private void _moveOn() {
		// If we haven't played a tutorial before, go choose it
		if(!PlayerSave.Get().HasPlayedTuto) {
			Gem.FSM.ChangeState(StateNames.STATE_CHOOSE_TUTORIAL);
		}
		// Otherwise, move on to our next scene
		else {
			// With no scene stored on disconnect, the player goes to Home.
			if(DisconnectedManager.NEXT_SCENE_NAME == null) {
				Gem.Scene.ChangeScene("Home");
			} else {
				Gem.Scene.ChangeScene(DisconnectedManager.NEXT_SCENE_NAME);			// Use the one we selected originally
			}
		}
	}

	/** Shows feedback for the user, if we're at the login scene. */
	private void _showFeedbackMsg(String msg) {
		if(Gem.Scene.CurrSceneName == "Login") {
			// The cast assumes the Login scene always has a LoginUIController.
			LoginUIController controller = (LoginUIController)Main.instance.CurrUIController;
			if(controller != null) {
				controller.ShowText(msg);
			}
		}
	}

	/** Helper method that sorts our leagues by their LeagueNum. */
	private Int32 _sortByLeagueID(League l1, League l2) {
		// The subtraction gives ascending order by LeagueNum.
		return (l1.LeagueNum - l2.LeagueNum);
	}
	#endregion
}
