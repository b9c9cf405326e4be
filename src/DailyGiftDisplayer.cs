/*
 * Clickable daily gift. A click plays the click sound and raises SignalOnGetDailyGift. ShowBonus
 * shrinks the gift away while showing the effect and the coin amounts from the received bonus. Its
 * one tween is reused across calls and advanced by hand from Update.
 */
using UnityEngine;
using UnityEngine.UI;
using ObvoVan;
using static ObvoVan.Gem;

public class DailyGiftDisplayer : MonoBehaviour {

    public delegate void SignalOnGetDailyGiftHandler();
    public event SignalOnGetDailyGiftHandler SignalOnGetDailyGift;

    public Button BtnDisplayer;
    public GameObject FxGO;
    public DailyCoinsDisplayer DailyCoinsDisplayer;

    private Tween m_tween;


    #region Life Cycle

    public void Awake() {
        if (BtnDisplayer != null) {
            BtnDisplayer.onClick.AddListener(_onClick);
        }
    }

    public void OnDestroy() {
        if (BtnDisplayer != null) {
            BtnDisplayer.onClick.RemoveAllListeners();
        }

        SignalOnGetDailyGift = null;
        BtnDisplayer = null;
        FxGO = null;
        m_tween = null;
    }

    public void Update() {
        if (m_tween != null && !m_tween.IsFinished) {
            m_tween.Update();
        }
    }
    #endregion

    #region Public Methods

    public void ShowBonus(GetDailyBonusDTO dailyBonusDTO) {
        // The tween is created once and reused for later bonuses.
        if (m_tween == null) {
            m_tween = new Tween(gameObject);
        }
        // Scales this object down to zero over 0.25 s.
        m_tween.TweenScale(Vector3.zero, "easeOut", 0.25f, 0f, false);

        FxGO.SetActive(true);
        DailyCoinsDisplayer.gameObject.SetActive(true);
        DailyCoinsDisplayer.Init(dailyBonusDTO.BonusPrimaryMoney, dailyBonusDTO.BonusSecondaryMoney);
    }

    /// <summary>
    /// Only the coin display is hidden; the gift's scale and effect stay as they are.
    /// </summary>
    public void Hide() {
        if (DailyCoinsDisplayer != null) {
            DailyCoinsDisplayer.Hide();
        }
    }
    #endregion

    #region Private Methods

    private void _onClick() {

        Gem.SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK, 1f);
        if (SignalOnGetDailyGift != null) {
            SignalOnGetDailyGift();
        }
    }
    #endregion
}
