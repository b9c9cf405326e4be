/*
 * Holds the local user's money, XP, chat setting, purchases, invited games and current game, and
 * raises signals when these change. Money and XP setters clamp or compare values and fire signals
 * only on real changes. Game flow starts in FindServerGame, RejoinGame or RespondToInvitationGame,
 * which disable raycasts and call the game service. The service then calls LoadAndPlayGame, which
 * sets CurrGame, charges the entry fee and waits for the first level before moving to the Game
 * scene. QuitGame and the CurrGame SignalOnCanLeave subscription hand control back to the state
 * machine, and Destroy tears down every owned object and listener.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using ObvoVan;

/// <summary>
/// The actual user using our app. Extends GamePlayer, which extends User etc (and mirrors the server structure).
/// </summary>
public class Player : GamePlayer, ICUser {

    // Signals.
    public delegate void	SignalOnChatSettingChangeHandler(bool isActive);
    public delegate void	SignalOnMoneyChangeHandler(long amount, MoneyType type);
    /// <summary>
    /// isNewLevel is true when the level read before the XP assignment differs from the level read
    /// after it.
    /// </summary>
    public delegate void	SignalOnXPChangeHandler(long xp, int level, float xpPC, bool isNewLevel);
    public delegate void	SignalOnGameLoadFailHandler();
    public delegate void	SignalOnInvitedGamesChangeHandler(List<NotifyInvitedGameDTO> invitedGameDTO);
    public delegate void	SignalOnVerifiedStorePurchaseHandler(StoreProduct product);
    public delegate void	SignalOnVerifiedInGamePurchaseHandler(InGameProduct product);

		/// <summary>
		/// Each event is raised only when at least one listener is attached, and Destroy drops
		/// every listener.
		/// </summary>
		public event SignalOnChatSettingChangeHandler			SignalOnChatSettingChange;
    public event SignalOnMoneyChangeHandler					SignalOnMoneyChange;
    public event SignalOnXPChangeHandler					SignalOnXPChange;
    public event SignalOnGameLoadFailHandler				SignalOnGameLoadFail;
    public event SignalOnInvitedGamesChangeHandler			SignalOnInvitedGamesChange;
    public event SignalOnVerifiedStorePurchaseHandler		SignalOnVerifiedStorePurchase;
    public event SignalOnVerifiedInGamePurchaseHandler		SignalOnVerifiedInGamePurchase;

    public string Country;
    public string Language;
    public string Nickname { get; set; }
		[JsonIgnore]
		public bool NeedsNickname {
			get {
				return GolfNickname == null;
			}
		}
		
    public bool IsRealUser { get; set; }
    public bool IsTempUser { get; set; }

		/// <summary>
		/// Cleared by _onRejoinGame once a rejoin attempt has been answered, whether or not a game
		/// came back.
		/// </summary>
		public string DroppedConnectionGameKey;

    public long LastDailyBonusTS;
    public long LastHourlyBonusTS;

    public bool HasSentSocialFriendsToServer = false;

    [JsonIgnore]
    public long NumPrimaryMoneyWinToAnimate;
    [JsonIgnore]
    public long NumSecondaryMoneyWinToAnimate;

    private long m_moneyPrimary;
    private long m_moneySecondary;

    public long MoneyPrimary {
        get {
						return m_moneyPrimary;
        }
        set {
						// Negative values clamp to zero. For example, with 50 held, subtracting 80
						// stores 0 and signals 0 PRIMARY; subtracting again from 0 changes nothing
						// and raises no signal.
						value = value < 0 ? 0 : value;
						if (m_moneyPrimary != value) {
								m_moneyPrimary = value;
								if (SignalOnMoneyChange != null) {
										SignalOnMoneyChange(m_moneyPrimary, MoneyType.PRIMARY);
								}
						}
        }
    }

    public long MoneySecondary {
        get {
						return m_moneySecondary;
        }
        set {
						value = value < 0 ? 0 : value;
						if (m_moneySecondary != value) {
								m_moneySecondary = value;
								if (SignalOnMoneyChange != null) {
										// Same clamp-and-compare rule as MoneyPrimary, but the
										// signal carries SECONDARY.
										SignalOnMoneyChange(m_moneySecondary, MoneyType.SECONDARY);
								}
						}
        }
    }



    public override long CurrXP {
        get {
						return m_currXP;
        }
        set {
						// Old XP and level are captured before the base setter runs, so the signal
						// can report whether the level moved.
						long oldXP = this.m_currXP;
						long oldLevel = this.m_currLevel;

						// Update the XP.
						base.CurrXP = value;

						// Check if there was a change.
						if (m_currXP != oldXP && SignalOnXPChange != null) {
								// The level and percentage are read after the base setter has run;
								// setting the same XP value raises nothing.
								SignalOnXPChange(m_currXP, m_currLevel, m_xpPC, oldLevel != m_currLevel);
						}
        }
    }

		private Game m_currGame;
    [JsonIgnore]
    public Game CurrGame {
        get {
						return m_currGame;
        }
        set {
						// The old game is unsubscribed first, so a replaced game can no longer
						// drive the state machine through _onCanLeaveGame.
						if (m_currGame != null) {
								m_currGame.SignalOnCanLeave -= _onCanLeaveGame;
						}

            m_currGame = value;

						if (m_currGame != null) {
								m_currGame.UpdatePlayers();
								// Passing false resets per-game state and drops Ball but keeps the
								// new game, so this does not call back into this setter.
								ResetForGame(false);

								// The handler is removed before it is added, so assigning the same
								// game twice leaves one subscription, not two.
								m_currGame.SignalOnCanLeave += _onCanLeaveGame;
						}
        }
    }

		[JsonIgnore]
		public bool ChatSetting {
			get {
				return m_chatSetting;
			}
			set {
				// Listeners run before m_chatSetting is stored, so a handler that reads
				// ChatSetting still sees the old value.
				if (value != m_chatSetting && SignalOnChatSettingChange != null) {
					SignalOnChatSettingChange(value);
				}

					m_chatSetting = value;
			}
		}
		private bool m_chatSetting = true;

    /// <summary>
    /// Keys are appended by InGamePurchaseVerified and PackPurchaseVerified without a duplicate
    /// check; both lists become null after Destroy.
    /// </summary>
    public List<string> PurchasedInGameItems = new List<string>();
    public List<string> PurchasedPackItems = new List<string>();

    [JsonIgnore]
    public PlayerFriends Friends { get; private set; }
    [JsonIgnore]
    public List<NotifyInvitedGameDTO> InvitedGames { get; private set; }
    [JsonIgnore]
    public PlayerAllAchievements Achievements { get; private set; }


    public Player() {
				// ServerClassName names the matching server-side type; the three owned containers
				// are created here so callers can use them without null checks.
				ServerClassName = "com.obvovan.microgolfmulti.server.model.user.Player";
				Friends = new PlayerFriends();
				InvitedGames = new List<NotifyInvitedGameDTO>();
				Achievements = new PlayerAllAchievements();
    }



    public void ResetForGame(bool shouldClearGame) {

        // Per-game state is always reset; the ball GameObject is destroyed and the game cleared
        // only when shouldClearGame is true.
        ResetForStartGame();
        if (shouldClearGame) {
            if (Ball != null && Ball.gameObject != null) {
                UnityEngine.Object.Destroy(Ball.gameObject);
            }
            // Goes through the CurrGame setter, which unsubscribes from the old game's
            // SignalOnCanLeave.
            CurrGame = null;
        }
        Ball = null;
    }


    public override void Destroy() {
        base.Destroy();

        // Listeners are dropped before the owned objects are torn down.
        SignalOnChatSettingChange = null;
        SignalOnMoneyChange = null;
        SignalOnXPChange = null;
        SignalOnGameLoadFail = null;
        SignalOnInvitedGamesChange = null;
        SignalOnVerifiedStorePurchase = null;
        SignalOnVerifiedInGamePurchase = null;

		if (CurrGame != null) {
            CurrGame.Destroy();
		}
        if (Friends != null) {
            Friends.Destroy();
        }
        if (Achievements != null) {
            Achievements.Destroy();
        }
        if (InvitedGames != null) {
            // Each invited-game DTO is destroyed individually before the list itself is released.
            foreach (NotifyInvitedGameDTO dto in InvitedGames) {
                dto.Destroy();
            }
        }

				Friends = null;
				InvitedGames = null;
				Achievements = null;

        // Goes through the setter, so the destroyed game's SignalOnCanLeave subscription is
        // removed too.
        CurrGame = null;
        PurchasedInGameItems = null;
        PurchasedPackItems = null;

		m_currGame = null;
    }

		public void CleanUpGame() {
        // The game is destroyed first, then ResetForGame(true) removes the ball and clears
        // CurrGame.
        if (m_currGame != null) {
            m_currGame.Destroy();
				}
				ResetForGame(true);
    }


    public bool CanAffordCourse(Course course) {
        // EntryFeeType is stored as an int and compared with the MoneyType cast; any other value
        // counts as unaffordable.
        if (course.EntryFeeType == (int)MoneyType.PRIMARY) {
            return MoneyPrimary >= course.EntryFee;
        }
        else if (course.EntryFeeType == (int)MoneyType.SECONDARY) {
            return MoneySecondary >= course.EntryFee;
        }
        return false;
    }


    public bool CanAffordCourse(Course course, int howManytime) {
        if (course.EntryFeeType == (int)MoneyType.PRIMARY) {
            // Example: a fee of 100 PRIMARY with howManytime 3 needs at least 300 primary money.
            return MoneyPrimary >= course.EntryFee * howManytime;
        }
        else if (course.EntryFeeType == (int)MoneyType.SECONDARY) {
            return MoneySecondary >= course.EntryFee * howManytime;
        }
        return false;
    }


    /// <summary>
    /// Requests an online game (or a friend game, if a friend key is passed).
    /// </summary>
    public void FindServerGame(Course course, string friendKey = null) {
        // Raycasts stay off while the request is pending; in this class only the null-game branch
        // of LoadAndPlayGame turns them back on.
        Main.instance.ManageRaycasts(false);
        Main.instance.CatapultGame.FindOrCreateGame(course.Key, friendKey, LoadAndPlayGame);
    }


    public void RejoinGame(string gameKey) {
        Main.instance.ManageRaycasts(false);
				// The result goes through _onRejoinGame, which marks the game as a rejoin so
				// LoadAndPlayGame charges no fee.
				Main.instance.CatapultGame.RejoinGame(gameKey, _onRejoinGame);
    }

    public void RespondToInvitationGame(string gameKey, bool hasAccepted) {
        Main.instance.ManageRaycasts(false);
        // A null game from the service takes LoadAndPlayGame's failure branch.
        Main.instance.CatapultGame.RespondToInvitationGame(gameKey, hasAccepted, LoadAndPlayGame);
    }

    public void LoadAndPlayGame(Game game) {
        if (game != null) {
						// CurrGame is set first so the player is reset and subscribed to
						// SignalOnCanLeave before levels start loading.
						CurrGame = game;
						// The handler is attached before LoadLevels, so a first level that
						// finishes during that call is still seen.
						game.SignalOnFirstLevelLoaded += _onGameFirstLevelLoaded;
						game.LoadLevels();
            Debug.Log("[Player] Loading and playing game: " + game);

            // Take away the game fee (server takes the money away when you make the challenge).
            bool shouldPayFee = game.TypeAsGameType.ShouldPayCourseFee() && !game.IsRejoiningGame;
            if (game.Course != null && shouldPayFee) {
                if (game.Course.EntryFee > 0) {
                    Debug.Log("[Player] The player is paying " + game.Course.EntryFee + " " + (MoneyType)game.Course.EntryFeeType + " to enter game " + game);
                    if (game.Course.EntryFeeType == (int)MoneyType.PRIMARY) {
                        MoneyPrimary -= game.Course.EntryFee;
                    }
                    else {
                        // Any fee type other than PRIMARY is taken from secondary money, whereas
                        // CanAffordCourse treats unknown types as unaffordable. A fee larger than
                        // the balance clamps the balance to 0.
                        MoneySecondary -= game.Course.EntryFee;
                    }
                }
                
            } else if (shouldPayFee) {
                Debug.LogWarning("[Player] Can't make the player pay the entry fee on game " + game + ", as we can't find the course for key " + game.CourseKey);
            }
        }
        else {
            Debug.LogWarning("[Player] Couldn't load and play a game, as null was passed (this may be normal if, for example, the player refused an invitation game)");
            Main.instance.ManageRaycasts(true);
            if (SignalOnGameLoadFail != null) {
                SignalOnGameLoadFail();
            }
        }
    }



    public void QuitGame(EndGameReason endGameReasons = EndGameReason.WITHDRAW) {
    
        if (Main.HasInstance) {
            if (Main.instance.CurrUIController != null && Main.instance.CurrUIController is GameUIController) {
                (Main.instance.CurrUIController as GameUIController).CleanPopupGame();
            }


            // AI games are treated as network games for the leave request.
            bool isNetworkGame = CurrGame != null && (CurrGame.TypeAsGameType.ShouldUseNetwork() || CurrGame.TypeAsGameType == GameType.AI);
            // The server is told about the leave only while the game still cannot be left.
            if (Main.instance.CatapultGame != null && CurrGame != null && isNetworkGame && !CurrGame.CanLeaveGame) {
                Main.instance.CatapultGame.LeaveGame(CurrGame.Key , endGameReasons);
            }


            if (Main.instance.Menu != null) {
                Main.instance.Menu.IsVisible = false;
            }
        }

        if (CurrGame != null) {
            // Marks the game leavable whether or not Main exists.
            CurrGame.CanLeaveGame = true;
        }
        else if (Gem.Scene.CurrSceneName == "Game" && !Gem.Scene.IsChangingScene) {
            Debug.LogError("[Player] The player has tried to quit the current game, but they don't have a current game set - manually moving them on");
            Gem.FSM.ChangeState("CleanUpGame");
        }
    }


    /// <summary>
    /// Gets the first NotifyInvitedGameDTO, without removing it.
    /// </summary>
    public NotifyInvitedGameDTO GetFirstInvitedGame() {
        // Returns null for a missing or empty list; the entry stays in the list.
        if (InvitedGames == null || InvitedGames.Count == 0) {
            return null;
        }
        
        NotifyInvitedGameDTO toReturn = InvitedGames[0];
        return toReturn;
    }


    public void AddInvitedGame(NotifyInvitedGameDTO dto) {
        if (dto == null) {
            return;
        }

        UserDTO userCopy = dto.From;
        // The sender is swapped for the shared instance held by UserDB; if that differs from the
        // incoming object, the incoming copy is destroyed.
        dto.From = Main.instance.UserDB.AddOrUpdateUser(userCopy);
        if (dto.From != userCopy) {
            userCopy.Destroy();
        }

        // Game keys are not checked for duplicates, so the same invitation can be added twice.
        InvitedGames.Add(dto);
        Debug.Log("[Player] Added the invited game " + dto.GameKey + " from user " + dto.From);

        if (SignalOnInvitedGamesChange != null) {
            // Listeners receive the live list, not a copy.
            SignalOnInvitedGamesChange(InvitedGames);
        }
    }


    public void RemoveInvitedGame(string gameKey, EndInvitationReason endInvitationReason) {
        int len = InvitedGames.Count;
        NotifyInvitedGameDTO dtoToDestroy = null;
        for (int i = 0; i < len; i++) {
            // Only the first entry with a matching key is removed; an unknown key changes nothing
            // and raises no signal.
            if (InvitedGames[i].GameKey == gameKey) {
                Debug.Log("[Player] Removing the invited game " + gameKey + " from user " + InvitedGames[i].From);

                dtoToDestroy = InvitedGames[i];
                InvitedGames.RemoveAt(i);
                break;
            }
        }

        // A DECLINE removal raises no signal; any other reason does.
        if (dtoToDestroy != null && SignalOnInvitedGamesChange != null && endInvitationReason != EndInvitationReason.DECLINE) {
            SignalOnInvitedGamesChange(InvitedGames);
        }

        if (dtoToDestroy != null) {
            // The DTO is destroyed after listeners run, and it is already out of the list they
            // receive.
            dtoToDestroy.Destroy();
        }
    }


    public void RemoveAllInvitedGames() {
        // Returning early on an empty list means no change signal is raised when nothing was
        // removed.
        if (InvitedGames == null || InvitedGames.Count == 0) {
            return;
        }
        
        foreach (NotifyInvitedGameDTO dto in InvitedGames) {
            dto.Destroy();
        }
        InvitedGames.Clear();

        if (SignalOnInvitedGamesChange != null) {
            SignalOnInvitedGamesChange(InvitedGames);
        }
    }

    public void StorePurchaseVerified(StoreProduct product) {
        // Only relays the verified product to listeners; no player state changes here.
        if (SignalOnVerifiedStorePurchase != null) {
            SignalOnVerifiedStorePurchase(product);
        }
    }

    public bool CanAffordInGameItem(InGameProduct product) {
        // Same money-type rule as CanAffordCourse: an unrecognised PriceMoneyType returns false.
        if (product.PriceMoneyType == (int)MoneyType.PRIMARY) {
            return MoneyPrimary >= product.PriceAmount;
        } 
        else if (product.PriceMoneyType == (int)MoneyType.SECONDARY) {
            return MoneySecondary >= product.PriceAmount;
        }
        return false;
    }

    public bool HasPurchasedInGameItem(string key) {
        // Linear search; the null check covers the period after Destroy.
        return PurchasedInGameItems != null && PurchasedInGameItems.IndexOf(key) != -1;
    }

    public void InGamePurchaseVerified(InGameProduct product) {
        // The key is recorded before listeners run, so a handler calling HasPurchasedInGameItem
        // already sees it.
        PurchasedInGameItems.Add(product.Key);
        if (SignalOnVerifiedInGamePurchase != null) {
            SignalOnVerifiedInGamePurchase(product);
        }
    }

    public bool HasPurchasedPromoItem(string key) {
        // Searches PurchasedPackItems, the list that PackPurchaseVerified fills.
        return PurchasedPackItems != null && PurchasedPackItems.IndexOf(key) != -1;
    }
    
    public void PackPurchaseVerified(string key) {
        // Unlike the in-game purchase path, this raises no signal.
        PurchasedPackItems.Add(key);
    }

	public override string ToString() {
		return "[Player key: " + Key + ", nickname: " + PlayerNicknameUtil.GetNicknameForDisplay(this) + ", golfUID: " + GolfUID + "]";
	}


	#region CALLBACKS

    private void _onRejoinGame(Game game) {

        if (game != null) {
            // The flag must be set before LoadAndPlayGame reads IsRejoiningGame to skip the entry
            // fee.
            game.IsRejoiningGame = true;
        }
        DroppedConnectionGameKey = null;
        LoadAndPlayGame(game);
    }
		

	// Callbacks.
	private void _onGameFirstLevelLoaded(Game game) {
		// Unsubscribes itself, so the handler runs once per game load.
		game.SignalOnFirstLevelLoaded -= _onGameFirstLevelLoaded;

		// When maintenance is scheduled, no scene move happens at all.
		if (!Main.instance.CatapultConnect.IsMaintenanceScheduled) {
			if (Gem.Scene.CurrSceneName == "Game") {
				// Already in the Game scene, so the scene-loaded handler is invoked directly
				// instead of changing scene.
				Main.instance.OnSceneLoaded(Gem.Scene.CurrSceneName);
			}
			else {
				Gem.Scene.ChangeScene("Game", false);
			}
		}
	}
	#endregion

	private void _onCanLeaveGame() {
		// Runs when the current game raises SignalOnCanLeave, handing control to the state
		// machine's DetermineNextState state.
		Gem.FSM.ChangeState("DetermineNextState");
	}
}
