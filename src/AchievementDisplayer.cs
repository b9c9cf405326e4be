/*
 * Fills one achievement card from an AchievementGroup: the title, up to three stars, the reward
 * amount, and either a completed description or a pending one with a progress bar or redeem
 * button. Assigning the AchievementGroup property links the card and the group both ways through
 * the group's Displayer and redraws at once. Refresh reads Achievement, Progress and ProgressCount
 * from the group and switches between the completed and the pending containers. When given a
 * redeemed level, it starts a reward particle burst, and Update plays a diamond sound whenever the
 * live particle count rises.
 */
using System;

using static ObvoVan.Gem;

using UnityEngine;
using UnityEngine.UI;

public class AchievementDisplayer : MonoBehaviour {
	[SerializeField]
	public Text TxtTitleAchievement;
	[SerializeField]
	public Text TxtDescComplete;
	[SerializeField]
	public Text TxtDescPending;
	[SerializeField]
	public Text TxtDescProgress;
	[SerializeField]
	public Text TxtReward;
    [SerializeField]
    public Text TxtNumDiams;
	[SerializeField]
	public StarAchievementComponent ImgStar1;
	[SerializeField]
	public StarAchievementComponent ImgStar2;
	[SerializeField]
	public StarAchievementComponent ImgStar3;
	[SerializeField]
	public Image ImgProgressBar;
	[SerializeField]
	public Button BtnGetReward;
	[SerializeField]
	public Text TxtBtnGetReward;
	[SerializeField]
	public GameObject ContainerProgressionComplete;
	[SerializeField]
	public GameObject ContainerProgressionPending;
	[SerializeField]
	public GameObject ContainerRewardComplete;
    [SerializeField]
    public GameObject ContainerRewardPending;
	[SerializeField]
	public GameObject BackgroundPortrait;
	[SerializeField]
	public GameObject BackgroundLandscape;
    [SerializeField]
    public ParticleSystem ParticleSystemReward;

	/// <summary>
	/// Group shown by this card; while set, its Displayer points back at this component.
	/// </summary>
	private AchievementGroup m_achievementGroup;
    /// <summary>
    /// Highest particle count already heard since the last redeem; Refresh resets it to 0 so the
    /// first new particles trigger a sound.
    /// </summary>
    private int m_numOfParticles;

	public AchievementGroup AchievementGroup {
		get { return m_achievementGroup; }
		set {
			// Unlinks the previous group first so it no longer holds this card as its Displayer.
			if(m_achievementGroup != null) {
				m_achievementGroup.Displayer = null;
			}

			m_achievementGroup = value;
			
			if(m_achievementGroup != null) {
				m_achievementGroup.Displayer = this;
				// Only a non-null group triggers a redraw; assigning null leaves the UI as it was.
				Refresh();
			}
		}
	}

	public void Awake() {
		if(Main.HasInstance) {
			// Background is chosen once at wake; without a Main instance both backgrounds keep
			// their prefab state.
			BackgroundPortrait.SetActive(Main.instance.IsPortrait);
			BackgroundLandscape.SetActive(!BackgroundPortrait.activeSelf);
		}
	}

	public void OnDestroy() {
		TxtTitleAchievement = null;
		TxtDescComplete = null;
		TxtDescPending = null;
		TxtDescProgress = null;
		TxtReward = null;
		TxtNumDiams = null;
		ImgStar1 = null;
		ImgStar2 = null;
		ImgStar3 = null;
		ImgProgressBar = null;
		BtnGetReward = null;
		TxtBtnGetReward = null;
		ContainerProgressionComplete = null;
		ContainerProgressionPending = null;
		ContainerRewardComplete = null;
        ContainerRewardPending = null;
		BackgroundLandscape = null;
		BackgroundPortrait = null;
		// Goes through the property, not the field, so the group's Displayer link is cleared as
		// well.
		this.AchievementGroup = null;
        ParticleSystemReward = null;
	}

    public void Update() {
        // One sound per frame in which the count grows, not per particle; when particles die the
        // stored count stays higher, so no sound plays until the live count passes it again.
        if(ParticleSystemReward.gameObject.activeSelf && ParticleSystemReward.particleCount > m_numOfParticles) {
            SoundManager.PlaySound(Main.instance.MainSounds.SOUND_DIAMOND, 1f);
            m_numOfParticles = ParticleSystemReward.particleCount;
        }
    }

    /// <summary>
    /// lvlRedeemed is -1 for a plain redraw, or 1 to 3 for the star level just redeemed, which is
    /// animated and paid out as particles.
    /// </summary>
    public void Refresh(int lvlRedeemed = -1) {
        if(m_achievementGroup == null || m_achievementGroup.Achievement == null) {
            return;
        }

        GameAchievement achievement = m_achievementGroup.Achievement;
        PlayerAchievement progress = m_achievementGroup.Progress;
        long progressCount = m_achievementGroup.ProgressCount;

		int currLevel = progress != null ? progress.GetCurrLevel() : 0;
		bool hasUnredeemed = progress != null ? progress.GetUnredeemedCount(achievement) > 0 : false;
		// Completed needs all three levels and nothing left to redeem; at level 3 with a reward
		// still pending, the pending part stays visible with its redeem button.
		bool isFullyCompleted = currLevel >= 3 && !hasUnredeemed;

        if(TxtTitleAchievement != null) {
            TxtTitleAchievement.text = achievement.Title;
        }

        if(ImgStar1 != null) {

            // Enabling the StarAchievementComponent replays its scale and fade intro; only the
            // just-redeemed star animates, the others are merely shown or hidden by currLevel.
            if(lvlRedeemed == 1) {
                ImgStar1.enabled = true;
            }
            ImgStar1.gameObject.SetActive(currLevel > 0);
        }

        if(ImgStar2 != null) {
            if(lvlRedeemed == 2) {
                ImgStar2.enabled = true;
            }
            ImgStar2.gameObject.SetActive(currLevel > 1);
        }

        if(ImgStar3 != null) {
            if(lvlRedeemed == 3) {
                ImgStar3.enabled = true;
            }
            ImgStar3.gameObject.SetActive(currLevel > 2);
        }

        if(lvlRedeemed != -1) {
            // Reward indices are zero-based, so redeeming level 1 reads GetReward(0); a reward of
            // 10 emits 11 particles per second, capped at 50 alive.
            long amount = achievement.GetReward(lvlRedeemed - 1);
            m_numOfParticles = 0;
            ParticleSystemReward.maxParticles = 50;
            ParticleSystemReward.emissionRate = amount + 1;
            ParticleSystemReward.gameObject.SetActive(true);
            ParticleSystemReward.Play();
        }
        
        if(ContainerRewardPending != null) {
            ContainerRewardPending.gameObject.SetActive(!isFullyCompleted);
        }

        if(ContainerRewardComplete != null) {
            ContainerRewardComplete.gameObject.SetActive(isFullyCompleted);
        }

        if(!isFullyCompleted) {
            if(TxtReward != null) {
                TxtReward.text = Localise.Get(LocaliseConstants.ACHIEVEMENT_DISPLAYER_REWARD);
            }
            
            if(TxtNumDiams != null) {
                // currLevel also serves as the zero-based index of the next level, so with one
                // level done this shows GetReward(1), the second level's reward.
                TxtNumDiams.text = achievement.GetReward(currLevel) + string.Empty;
            }
        }

        if(ContainerProgressionPending != null) {
            ContainerProgressionPending.gameObject.SetActive(!isFullyCompleted);
        }
        
        if(ContainerProgressionComplete != null) {
            ContainerProgressionComplete.gameObject.SetActive(isFullyCompleted);
        }

        if(isFullyCompleted) {
            if(TxtDescComplete != null) {
                TxtDescComplete.text = achievement.GetLastDescription();
            }
        } else {
            if(TxtDescPending != null) {
                TxtDescPending.text = achievement.GetDescription(currLevel);
            }

            if(ImgProgressBar != null) {
                ImgProgressBar.gameObject.SetActive(!hasUnredeemed);
            }

            if(TxtDescProgress != null) {
                TxtDescProgress.gameObject.SetActive(!hasUnredeemed);
            }
            
            if(BtnGetReward != null) {
                // Listeners are cleared on every redraw so repeated refreshes do not stack several
                // redeem handlers on the button.
                BtnGetReward.onClick.RemoveAllListeners();
                BtnGetReward.gameObject.SetActive(hasUnredeemed);
            }

            if(hasUnredeemed) {
                if(BtnGetReward != null) {
                    BtnGetReward.onClick.AddListener(m_achievementGroup.OnClickRedeem);
                }
                
                if(TxtBtnGetReward != null) {
                    TxtBtnGetReward.text = Localise.Get(LocaliseConstants.ACHIEVEMENT_DISPLAYER_BTN_REDEEM);
                }
            } else {
                long maxPointCount = achievement.GetAmount(currLevel);
                if(TxtDescProgress != null) {
                    // Shown as raw counts, for example "30 / 50", against the target of the next
                    // level.
                    TxtDescProgress.text = progressCount + " / " + maxPointCount;
                }

                if(ImgProgressBar != null) {
                    // Fill is the ratio clamped to 0..1 and applied as the bar's x scale, so 30 of
                    // 50 gives 0.6 and 70 of 50 gives 1.
                    float value = (float)progressCount / (float)maxPointCount;
                    value = (value < 0f) ? 0f : (value > 1f) ? 1f : value;
                    ImgProgressBar.transform.localScale = new Vector3(value, 1f, 1f);
                }
            }
        }
    }
}
