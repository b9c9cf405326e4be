/*
 * Builds and drives a scrolling list of achievements. AddAchievements wraps each game achievement
 * in an AchievementGroup, UpdateProgress attaches player progress to the matching group, and
 * InitList creates one displayer per group and hands them to ScrollRectSnap, starting on the first
 * entry with rewards to redeem. Redeem clicks from any group are forwarded through the single
 * SignalOnRedeem delegate. Once the list exists, Update shows or hides a drop shadow depending on
 * how far the list is scrolled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static ObvoVan.Gem;

public class AchievementsUIController : UIControllerBase {

    public delegate void SignalOnRedeemHandler(PlayerAchievement playerAchievement);
    /// <summary>
    /// Raised with the player achievement whenever any group reports a redeem click.
    /// </summary>
    public SignalOnRedeemHandler SignalOnRedeem;

    public Button BtnBack;
    public Text TxtTitle;

    public ScrollRect AchievementListScrollRect;
    public GridLayoutGroup AchievementListGridLayout;
    public GameObject AchievementDisplayerPrefab;
    public Image ImgChallengeDropShadow;
    public ScrollRectSnap ScrollRectSnap; 
    
    /// <summary>
    /// Stays false until InitList runs, so Update does nothing before the scroll rect has content.
    /// </summary>
    private bool m_listInited;
    private List<AchievementGroup> m_achievementData;



    public void Awake() {
        if(TxtTitle != null)
            TxtTitle.text = Localise.Get(LocaliseConstants.ACHIEVEMENT_TITLE);
    }

    public override void OnDestroy() {
        base.OnDestroy();

        // Each group is destroyed here, since this controller created them in AddAchievements.
        if (m_achievementData != null) {
            foreach (AchievementGroup group in m_achievementData) {
                group.Destroy();
            }
        }

        SignalOnRedeem = null;

        BtnBack = null;
        TxtTitle = null;

        AchievementListScrollRect = null;
        AchievementListGridLayout = null;
        AchievementDisplayerPrefab = null;
        ImgChallengeDropShadow = null;
        ScrollRectSnap = null;

        m_achievementData = null;
    }

    public void Update() {
        if (!m_listInited) {
            return;
        }

        // A vertical normalized position of 1 is the top of the list, so the shadow is hidden only
        // near the top. At exactly 0.98 neither branch runs and the shadow keeps its state.
        float verticalPos = AchievementListScrollRect.verticalNormalizedPosition;
        if( ImgChallengeDropShadow != null ) {
            if(verticalPos > 0.98f && ImgChallengeDropShadow.IsActive()) {
                ImgChallengeDropShadow.gameObject.SetActive(false);
            } else if(verticalPos < 0.98f && !ImgChallengeDropShadow.IsActive()) {
                ImgChallengeDropShadow.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Replaces any earlier group list. A null or empty input returns before the replacement, so
    /// the previous groups stay.
    /// </summary>
    public void AddAchievements(List<GameAchievement> achievements) {
        if ( achievements == null || achievements.Count == 0 ) {
            return;
        }

        m_achievementData = new List<AchievementGroup>();

        foreach ( GameAchievement achievement in achievements ) {
            AchievementGroup group = new AchievementGroup( achievement, null);
            group.SignalOnRedeem += _onClickRedeem;
            m_achievementData.Add(group);
        }
    }

    /// <summary>
    /// Only the first group whose achievement type equals the progress type is updated; the loop
    /// returns after it. lvlRedeemed is passed to the displayer's Refresh unchanged, and -1 is the
    /// default.
    /// </summary>
    public void UpdateProgress( PlayerAchievement progress, int lvlRedeemed = -1 ) {
        foreach ( AchievementGroup group in m_achievementData ) {
            if (group.Achievement != null && group.Achievement.Type == (int) progress.Type) {
                group.Progress = progress;

                if (group.Displayer != null) {
                    group.Displayer.Refresh( lvlRedeemed );
                }
                return;
            }
        }
    }

    /// <summary>
    /// Each entry is applied with the default lvlRedeemed of -1. Returns early while
    /// AddAchievements has not yet built the group list.
    /// </summary>
    public void UpdateProgress( List<PlayerAchievement> progress ) {
        if ( progress == null || progress.Count == 0 || m_achievementData == null) {
            return;
        }
        
        foreach ( PlayerAchievement playerAchievement in progress ) {
            UpdateProgress( playerAchievement );
        }
    }

    /// <summary>
    /// Needs AddAchievements to have built m_achievementData first, because the loop reads it
    /// without a null check.
    /// </summary>
    public void InitList() {
        int focusIndex = -1;
        int currentIndex = 0;
        List<Transform> prefabList = new List<Transform>();
        AchievementDisplayer displayer = null;

        foreach ( AchievementGroup group in m_achievementData ) {
            displayer = _addDisplayer( group );
            if ( displayer != null ) {
                // focusIndex counts only groups that got a displayer, so it lines up with
                // prefabList. For groups A (no displayer), B (nothing unredeemed) and C
                // (unredeemed count 2), prefabList is [B, C] and focusIndex is 1.
                if (focusIndex == -1 && group.Progress != null && group.Progress.GetUnredeemedCount(group.Achievement) > 0) {
                    focusIndex = currentIndex;
                }
                prefabList.Add(displayer.gameObject.transform);
                currentIndex++;
            }
        }
        
        // With no unredeemed rewards anywhere, the snap starts at index 0.
        ScrollRectSnap.Init(prefabList, focusIndex == -1 ? 0 : focusIndex, null );

        m_listInited = true;
    }

    /// <summary>
    /// Returns null, after a warning, when no prefab is set or the prefab has no
    /// AchievementDisplayer; InitList then skips that group.
    /// </summary>
    private AchievementDisplayer _addDisplayer( AchievementGroup group) {
        if (AchievementDisplayerPrefab == null) {
            Debug.LogWarning("[AchievementsUIController] Can't create a displayer for the " + group.Achievement + " achievement as there's no prefab set");
            return null;
        }

        GameObject prefabObject = (GameObject)Instantiate(AchievementDisplayerPrefab);
        AchievementDisplayer displayer = prefabObject.GetComponent<AchievementDisplayer>();

        if (displayer == null) {
            Debug.LogWarning("[AchievementsUIController] Can't create a displayer for the " + group.Achievement + " as the " + AchievementDisplayerPrefab + " prefab doesn't contain an AchievementDisplayer");
            Destroy(prefabObject);
            return null;
        }

        // Passing false keeps the prefab's local layout values instead of preserving its world
        // position under the grid.
        displayer.transform.SetParent(AchievementListGridLayout.transform, false);
        displayer.transform.localScale = Vector3.one;
        displayer.gameObject.SetActive(true);
        displayer.AchievementGroup = group;
        return displayer;
    }

    private void _removeDisplayer(AchievementDisplayer displayer) {
        displayer.AchievementGroup = null;
        Destroy(displayer);
    }

    /// <summary>
    /// Subscribed to every group in AddAchievements and relays to whoever listens on
    /// SignalOnRedeem.
    /// </summary>
    private void _onClickRedeem(PlayerAchievement playerAchievement) {
        if (SignalOnRedeem != null) {
            SignalOnRedeem(playerAchievement);
        }
    }
}
