/*
 * Pairs an achievement definition with the player's progress on it and a displayer, and passes
 * redeem clicks on to subscribers of SignalOnRedeem.
 */
using System;
using static ObvoVan.Gem;

public class AchievementGroup
{
	public delegate void SignalOnRedeemHandler(PlayerAchievement playerAchievement);

	public GameAchievement Achievement;
	public PlayerAchievement Progress;

	public AchievementDisplayer Displayer;

	public event SignalOnRedeemHandler SignalOnRedeem;

	public AchievementGroup(GameAchievement achievement, PlayerAchievement progress = null)
	{
		Achievement = achievement;
		Progress    = progress;
	}

	public long ProgressCount
	{
		get
		{
			// With no progress record the count reads as zero.
			return Progress != null ? Progress.CurrentCount : 0;
		}
	}

	public void Destroy()
	{
		SignalOnRedeem = null;

		Achievement = null;
		Progress    = null;
		Displayer   = null;
	}

	// Callbacks
	public void OnClickRedeem()
	{
		SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK, 1f);

		if (SignalOnRedeem != null)
		{
			// Listeners receive Progress, which is null if the group was built without one or
			// after Destroy.
			SignalOnRedeem(Progress);
		}
	}
}
