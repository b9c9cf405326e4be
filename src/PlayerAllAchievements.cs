/*
 * Keeps the player's achievement progress in step with the CatapultAchievements connection on
 * Main.instance, and reads the achievement definitions from the LocalDB. Progress arrives in three
 * ways: a full fetch through GetAllAchievementsProgress, unlock notifications that the constructor
 * subscribes to for the object's lifetime, and redeem results after RedeemAchievement. The fetch
 * and redeem handlers are attached just before each request and detach themselves when the answer
 * arrives. Every arriving record goes through _addOrUpdateProgress, which keeps a single
 * PlayerAchievement object per type, and each path then raises its own signal.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ObvoVan;

public class PlayerAllAchievements
{
	public delegate void SignalOnGetAchievementsProgressHandler();
	public delegate void SignalOnNewAchievementHandler(PlayerAchievement progress);
	public delegate void SignalOnRedeemAchievementHandler(PlayerAchievement progress, bool success, long newMoneySecondary);

	private List<GameAchievement> m_gameAchievements;

	// Getters/Setters
	public List<PlayerAchievement> PlayerAchievements { get; private set; } // Defined by the player's achievement progress
	public List<GameAchievement> GameAchievements // Directly got from the LocalDB
	{
		get
		{
			// Reloads while the cache is null or empty, so a read made before the LocalDB is ready
			// is retried on the next access.
			if (m_gameAchievements == null || m_gameAchievements.Count == 0)
			{
				if (ObvoVan.Gem.HasInstance && ObvoVan.Gem.LocalDB != null)
				{
					// Getting the GameAchievements from the LocalDB
					m_gameAchievements = ObvoVan.Gem.LocalDB.GetByLocation<GameAchievement>("GameAchievement.", null);
					if (m_gameAchievements != null)
					{
						// Sorting them
						m_gameAchievements.Sort();
					}
				}
			}
			return m_gameAchievements;
		}
	}

	// Signals
	public event SignalOnGetAchievementsProgressHandler SignalOnGetAchievementsProgress;
	public event SignalOnNewAchievementHandler          SignalOnNewAchievement;
	public event SignalOnRedeemAchievementHandler       SignalOnRedeemAchievement;

	// Public functions

	public PlayerAllAchievements()
	{
		// Main.instance and its CatapultAchievements must exist when this object is built. This
		// handler stays attached until Destroy.
		Main.instance.CatapultAchievements.SignalOnNotifyAchievementUnlocked += _onCatapultNotifyNewAchievement;
	}

	public void Destroy()
	{
		if (Main.HasInstance && Main.instance.CatapultAchievements != null)
		{
			Main.instance.CatapultAchievements.SignalOnGetAchievementsProgress   -= _onCatapultGetAchievementsProgress;
			Main.instance.CatapultAchievements.SignalOnNotifyAchievementUnlocked -= _onCatapultNotifyNewAchievement;
			Main.instance.CatapultAchievements.SignalOnAchievementRedeem         -= _onCatapultAchievementRedeem;
		}
		
		if (PlayerAchievements != null)
		{
			foreach (PlayerAchievement achievement in PlayerAchievements)
			{
				// Each progress record is destroyed before the list is dropped, so objects handed
				// out earlier through signals are destroyed as well.
				achievement.Destroy();
			}
		}
		
		SignalOnGetAchievementsProgress = null;
		SignalOnNewAchievement          = null;
		SignalOnRedeemAchievement       = null;

		PlayerAchievements = null;
		m_gameAchievements      = null;
	}

	// This function triggers a check of the status for each achievement.
	// The initial state of all achievements, and the step achieved by the player in multi-step achievements is sent through then SignalOnGetAchievementsProgress() signal
	public void GetAllAchievementsProgress()
	{
		// The handler is attached for each request and removed in the callback, so it runs once
		// per fetch.
		Main.instance.CatapultAchievements.SignalOnGetAchievementsProgress += _onCatapultGetAchievementsProgress;
		Main.instance.CatapultAchievements.GetAchievementsProgress();
	}

	// This function is used to redeem an achievement from the game.
	public void RedeemAchievement(AchievementType type, int stepToRedeem)
	{
		Main.instance.CatapultAchievements.SignalOnAchievementRedeem += _onCatapultAchievementRedeem;
		Main.instance.CatapultAchievements.RedeemAchievement(type, stepToRedeem);
	}

	// Returns the GameAchievement with the corresponding type, from the available GameAchievements
	public GameAchievement GetGameAchievement(AchievementType type)
	{
		if (GameAchievements == null || GameAchievements.Count == 0)
		{
			Debug.LogWarning("[PlayerAllAchievements] Can't look for the achievement for the type " + type + " as there were none in the LocalDB");
			return null;
		}

		// The loop returns the first match, so if two definitions share a type, the earlier one in
		// sort order wins.
		foreach (GameAchievement achievement in GameAchievements)
		{
			if (achievement.TypeAsAchievementType == type)
			{
				return achievement;
			}
		}

		Debug.LogWarning("[PlayerAllAchievements] Can't find the achievement for the type " + type);
		return null;
	}

	// Returns the PlayerAchievement with the corresponding type, from the current progress of the player
	public PlayerAchievement GetAchievementProgress(AchievementType type)
	{
		if (PlayerAchievements == null)
		{
			return null;
		}

		foreach (PlayerAchievement achievement in PlayerAchievements)
		{
			if (achievement.Type == type)
			{
				return achievement;
			}
		}

		return null;
	}

	public void SetPlayerAchievementsFromDict(Dictionary<int, PlayerAchievement> dict)
	{
		if (dict == null)
		{
			Debug.LogWarning("[PlayerAllAchievements] Can't set the player achievements, as our map is null");
			return;
		}

		foreach (var kvp in dict)
		{
			// The dictionary key is the achievement type as an int. It is written into Type before
			// merging because _addOrUpdateProgress matches records by Type.
			kvp.Value.Type = (AchievementType)kvp.Key;
			_addOrUpdateProgress(kvp.Value);
		}
	}

	public int GetUnredeemedCount()
	{
		int count = 0;
		if (PlayerAchievements != null)
		{
			foreach (PlayerAchievement achievement in PlayerAchievements)
			{
				GameAchievement gameAchievement = GetGameAchievement(achievement.Type);
				if (gameAchievement != null)
				{
					// Sums each record's unredeemed steps against its definition; e.g. records
					// with 1 and 3 unredeemed give 4. Records without a definition add nothing.
					count += achievement.GetUnredeemedCount(gameAchievement);
				}
				else
				{
					Debug.LogWarning("[PlayerAllAchievements] When getting the unredeemed count, we couldn't find the GameAchievement for the type " + achievement.Type);
				}
			}
		}
		return count;
	}

	// Signal callbacks

	// Callback from AchievementCatapultConnection's SignalOnGetAchievementsProgress() signal
	private void _onCatapultGetAchievementsProgress(Dictionary<int, PlayerAchievement> playerAchievements)
	{
		if (Main.HasInstance && Main.instance.CatapultAchievements != null)
		{
			Main.instance.CatapultAchievements.SignalOnGetAchievementsProgress -= _onCatapultGetAchievementsProgress;
		}

		// A null dictionary leaves the current progress untouched, but
		// SignalOnGetAchievementsProgress is still raised.
		if (playerAchievements != null)
		{
			SetPlayerAchievementsFromDict(playerAchievements);
		}

		if (SignalOnGetAchievementsProgress != null)
		{
			SignalOnGetAchievementsProgress();
		}
	}

	// Callback from AchievementCatapultConnection's SignalOnNotifyAchievementUnlocked() signal
	private void _onCatapultNotifyNewAchievement(PlayerAchievement playerAchievement)
	{
		PlayerAchievement actualProgress = _addOrUpdateProgress(playerAchievement);
		if (SignalOnNewAchievement != null)
		{
			SignalOnNewAchievement(actualProgress);
		}
	}

	private void _onCatapultAchievementRedeem(PlayerAchievement achievement, bool success, long newMoneySecondary)
	{
		if (Main.HasInstance && Main.instance.CatapultAchievements != null)
		{
			Main.instance.CatapultAchievements.SignalOnAchievementRedeem -= _onCatapultAchievementRedeem;
		}

		// A null record is passed on as null, while success and newMoneySecondary still reach
		// listeners.
		PlayerAchievement achievementRedeemed = achievement != null ? _addOrUpdateProgress(achievement) : null;
		if (SignalOnRedeemAchievement != null)
		{
			SignalOnRedeemAchievement(achievementRedeemed, success, newMoneySecondary);
		}
	}

	// Internal functions

	private PlayerAchievement _addOrUpdateProgress(PlayerAchievement achievement)
	{
		if (PlayerAchievements == null)
		{
			PlayerAchievements = new List<PlayerAchievement>();
		}

		// The first record seen for a type becomes the kept instance. Later records for that type
		// are copied into it with UpdateFrom and then destroyed, so references held by earlier
		// listeners stay current and callers get the stored object rather than the one passed in.
		PlayerAchievement achievementProgress = GetAchievementProgress(achievement.Type);

		if (achievementProgress == null)
		{
			PlayerAchievements.Add(achievement);
			return achievement;
		}

		achievementProgress.UpdateFrom(achievement);
		achievement.Destroy();
		return achievementProgress;
	}
}
