/*
 * Sends achievement requests through Gem.Catapult and relays the replies to subscribers through
 * three public delegate fields. The constructor registers a standing callback for unlock
 * notifications. GetAchievementsProgress and RedeemAchievement each pass their own callback to
 * Publish instead. Every handler first returns silently if Gem or its Catapult is gone, then
 * checks the attachment type before firing its delegate. A bad progress or redeem reply fires that
 * delegate with null or failure values; a bad unlock reply fires nothing. Destroy removes the
 * three event callbacks and clears the delegates.
 */
using System.Collections.Generic;
using UnityEngine;
using ObvoVan;
using System;

/*
 * Manages the communication regarding achievement with the catapult server
 */
public class AchievementCatapultConnection
{
    public delegate void SignalOnGetAchievementsProgressHandler(Dictionary<int, PlayerAchievement> playerAchievements);
    /// <summary>
    /// These are plain public delegate fields rather than events, so assigning with = replaces
    /// every earlier subscriber, and any caller can invoke them.
    /// </summary>
    public SignalOnGetAchievementsProgressHandler SignalOnGetAchievementsProgress;
    public delegate void SignalOnNotifyAchievementUnlockedHandler(PlayerAchievement playerAchievement);
    public SignalOnNotifyAchievementUnlockedHandler SignalOnNotifyAchievementUnlocked;
    public delegate void SignalOnAchievementRedeemedHandler(PlayerAchievement progress, bool success, Int64 newMoneySecondary);
    public SignalOnAchievementRedeemedHandler SignalOnAchievementRedeem;

    public AchievementCatapultConnection() {
        Gem.Catapult.AddCallback("com.obvovan.microgolfmulti.server.event.achievements.NotifyNewUnlockedAchievement",
                                            new CCallback.OnCatapultEventHandler(this._onNewAchievement), false);
    }

    public void Destroy()
    {
        if (Gem.HasInstance && Gem.Catapult != null) {
            // The two request event names are removed here as well as the unlock notification
            // registered in the constructor.
            Gem.Catapult.RemoveCallback("com.obvovan.microgolfmulti.server.event.achievements.GetAchievementsProgress");
            Gem.Catapult.RemoveCallback("com.obvovan.microgolfmulti.server.event.achievements.NotifyNewUnlockedAchievement");
            Gem.Catapult.RemoveCallback("com.obvovan.microgolfmulti.server.event.achievements.RedeemAchievementGift");
        }
        this.SignalOnGetAchievementsProgress = null;
        this.SignalOnNotifyAchievementUnlocked = null;
        this.SignalOnAchievementRedeem = null;    
    }

    public bool GetAchievementsProgress()
    {
        // Returns only Publish's result, with no attachment sent. The progress itself arrives
        // later through _onGetAchievementsProgress.
        return Gem.Catapult.Publish("com.obvovan.microgolfmulti.server.event.achievements.GetAchievementsProgress", null,
                                        new CCallback.OnCatapultEventHandler(this._onGetAchievementsProgress));
    }

    public bool RedeemAchievement(AchievementType type, int stepToRedeem)
    {
        RedeemAchievementGiftDTO dto = new RedeemAchievementGiftDTO();
        // The enum is sent as its int value. Replies carry Type back as an int, which the handlers
        // cast onto the returned achievement.
        dto.Type = (int)type;
        dto.StepToRedeem = stepToRedeem;

        return Gem.Catapult.Publish("com.obvovan.microgolfmulti.server.event.achievements.RedeemAchievementGift", dto,
                                    new CCallback.OnCatapultEventHandler(this._onRedeemAchievement));
    }

    private void _onGetAchievementsProgress(CEventDTO dto)
    {
        // If the Gem instance or its Catapult is already gone when the reply lands, subscribers
        // are not told at all, not even of failure.
        if (!Gem.HasInstance || Gem.Catapult == null)
            return;

        if (!dto.Validate<GetAchievementsProgressDTO>(true, true)) {
            if (this.SignalOnGetAchievementsProgress != null) {
                // A null dictionary is the failure signal, so subscribers must test for null
                // before reading the progress.
                this.SignalOnGetAchievementsProgress(null);
            }
            return;
        }

        GetAchievementsProgressDTO encData = (GetAchievementsProgressDTO)dto.Attachment;
        if (this.SignalOnGetAchievementsProgress != null) {
            this.SignalOnGetAchievementsProgress(encData.Progression);
        }
    }

    private void _onNewAchievement(CEventDTO dto)
    {
        if (!Gem.HasInstance || Gem.Catapult == null)
            return;

        if (!dto.Validate<NotifyNewUnlockedAchievementDTO>(true, true))
            return;

        NotifyNewUnlockedAchievementDTO encData = (NotifyNewUnlockedAchievementDTO)dto.Attachment;
        // A valid notification can still lack the achievement object. That case is logged and
        // nothing is signalled.
        if (encData.Progression == null) {
            Debug.LogError("[AchievementCatapultConnection] Got the notify new achievement event, but the attachment doesn't have a PlayerAchievement");
            return;
        }

        // The int Type from the DTO is copied onto the achievement before it is handed on, so
        // subscribers see its type filled in.
        encData.Progression.Type = (AchievementType)encData.Type;

        if (this.SignalOnNotifyAchievementUnlocked != null) {
            this.SignalOnNotifyAchievementUnlocked(encData.Progression);
        }
    }


    private void _onRedeemAchievement(CEventDTO dto)
    {
        if (!Gem.HasInstance || Gem.Catapult == null)
            return;

        if (!dto.Validate<RedeemAchievementGiftRetDTO>(true, true)) {
            if (this.SignalOnAchievementRedeem != null) {
                // Failure is reported as a null achievement, success false and zero secondary
                // money.
                this.SignalOnAchievementRedeem(null, false, 0);
            }
            return;
        }

        RedeemAchievementGiftRetDTO encData = (RedeemAchievementGiftRetDTO)dto.Attachment;
        encData.PlayerAchievement.Type = (AchievementType)encData.Type;

        if (this.SignalOnAchievementRedeem != null) {
            this.SignalOnAchievementRedeem(encData.PlayerAchievement, encData.Success, encData.MoneySecondary);
        }
    }
}
