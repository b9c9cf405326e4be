/*
 * Holds the player's session identity, audio settings, daily-bonus and rating-prompt state,
 * persisted as a single file through ObvoVan.Gem.Save. Get loads or creates a shared instance.
 * Most mutators change fields and then call Save, which rewrites the whole object. The rating
 * fields form a small state machine: counters reset per version, grow with victories, and lock
 * once the player accepts or declines.
 */
using UnityEngine;

[System.Serializable]
public class PlayerSave {
	public const string FILE_NAME = "PlayerSave.dat";

	public long UserGolfUID = -1;
	public string UserKey;
	public string SessionToken;
	public string TrackingUID;

	public bool MusicOn = true;
	public bool SoundOn = true;

	public bool HasPlayedTuto;

	public long SessionNum;

	public long NumGetDailyBonus;
	public bool HasAcceptedDailyBonusNotification;
	public bool HasAnswerDailyBonusNotification;

	public string RatingStartingFromVersion;
	public bool RatingHasBeenAsked;
	public bool RatingHasBeenAskedToday;
	public int RatingNumVictories;

    public bool HasSeenPromoOffer;

	/// <summary>
	/// Not serialized, so it starts at 0 on every launch. This forces at least one win in the
	/// current session before a rating prompt.
	/// </summary>
	[System.NonSerialized]
	public int RatingNumVictoriesThisSession;

	public string CurrentPromoOfferKey = string.Empty;

	public string FriendKeyToAdd;

	public bool HasAskedForRemoteNotifications;

	static PlayerSave m_instance = null;
	/// <summary>
	/// Returns the stored singleton...
	/// If none exists, it will attempt to open the PlayerSave.dat file
	/// And will simply create a new one if that doesn't exist either
	/// </summary>
	public static PlayerSave Get() {
		if (m_instance != null) {
			return m_instance;
		}

		if (ObvoVan.Gem.Save.DoesFileExist(FILE_NAME)) {
			m_instance = ObvoVan.Gem.Save.LoadObject<PlayerSave>(FILE_NAME);
			if (m_instance == null) {
				Debug.LogError("[PlayerSave] There was an error while loading the file " + FILE_NAME);
			}
		}

		if (m_instance == null) {
			m_instance = new PlayerSave();
		}

		return m_instance;
	}

	/// <summary>
	/// True only when both UserKey and SessionToken are non-empty.
	/// </summary>
	public bool IsValid {
		get {
			return !string.IsNullOrEmpty(UserKey) && !string.IsNullOrEmpty(SessionToken);
		}
	}

	public const int NUM_VICTORIES_BEFORE_ASKING_FOR_RATING = 3;
	/// <summary>
	/// For example, 3 saved victories, 1 win this session and no prior ask give true. Two
	/// victories, or zero wins this session, give false.
	/// </summary>
	public bool ShouldAskForRating {
		get {
			return !RatingHasBeenAsked && !RatingHasBeenAskedToday && RatingNumVictories >= NUM_VICTORIES_BEFORE_ASKING_FOR_RATING && !(RatingNumVictoriesThisSession < 1);
		}
	}

	/// <summary>
	/// Resets identity fields only, in memory. Nothing is written until Save is called.
	/// </summary>
	public void Clear() {
		UserKey = null;
		UserGolfUID = -1;
		SessionToken = null;
		TrackingUID = null;
	}

	public void Save() {
		ObvoVan.Gem.Save.SaveObject(this, FILE_NAME);
		if (m_instance != this) {
			m_instance = this;
		}
	}

	/// <summary>
	/// Clearing the today flag here is what allows a deferred rating prompt to reappear after the
	/// next daily bonus.
	/// </summary>
	public void SetGotDailyBonus() {
		NumGetDailyBonus++;
		
		RatingHasBeenAskedToday = false;	
		
		Save ();
	}

	/// <summary>
	/// Resets the rating counters whenever the given version differs from the stored one, including
	/// on first use when the stored value is null.
	/// </summary>
	public void InitRatingsIfNecessary(string startVersion) {
		if (RatingStartingFromVersion == startVersion) {
			return;
		}
		
		Debug.Log("[PlayerSave] Resetting the player's ratings properties, so we can ask them to rate the app later");
		
		RatingStartingFromVersion = startVersion;
		
		RatingHasBeenAsked = false;
		RatingHasBeenAskedToday = false;
		RatingNumVictories = 0;

		Save ();
	}

	/// <summary>
	/// Once RatingHasBeenAsked is set, victories stop counting and nothing is saved.
	/// </summary>
	public void UpdateRatingsVictory() { 
		if (RatingHasBeenAsked) {
			return;
		}

		RatingNumVictories++;
		RatingNumVictoriesThisSession++;
		
		Save ();
	}
	
	/// <summary>
	/// Only the accepted or declined choices lock the prompt permanently. Any other choice only
	/// marks it as asked today.
	/// </summary>
	public void SetHasAskedForRating(string choice) {
		if (RatingHasBeenAsked) {
			return;
		}

		RatingHasBeenAsked = choice == TrackReviewAppConstants.ACCEPTED || choice == TrackReviewAppConstants.DECLINED;
		RatingHasBeenAskedToday = true;
		
		Save ();
	}

	public void UpdateDailyBonusNotificationSettings(bool hasAnswered, bool hasAccepted) {
		HasAnswerDailyBonusNotification = hasAnswered;
		HasAcceptedDailyBonusNotification = hasAccepted;

		Save();
	}
}
