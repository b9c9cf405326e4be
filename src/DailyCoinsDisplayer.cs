/*
 * Shows the daily bonus amounts rising upward while fading in. Awake hides both money containers.
 * Init fills in and shows only the positive amounts, starts the fade and creates one upward
 * position tween per container, and Update advances each tween until it finishes. Hide sets up a
 * 0.25 s fade and drops the tweens so they stop moving.
 */
using UnityEngine;
using UnityEngine.UI;
using ObvoVan;

public class DailyCoinsDisplayer : MonoBehaviour {

    public FadingComponent FadingComponent;
    public Text TxtPrimaryMoney;
    public Text TxtSecondaryMoney;

    public Image ImgPrimaryMoney;
    public Image ImgSecondaryMoney;

    public GameObject PrimaryMoneyContainer;
    public GameObject SecondaryMoneyContainer;

    private Tween m_tweenPrimaryMoney;
    private Tween m_tweenSecondaryMoney;

    #region Life Cycle

    public void Awake() {
        if (FadingComponent != null) {
            FadingComponent.Alpha = 0f;
            FadingComponent.enabled = false;
        }
        PrimaryMoneyContainer.gameObject.SetActive(false);
        SecondaryMoneyContainer.gameObject.SetActive(false);
    }

    public void OnDestroy() {
        FadingComponent = null;
        TxtPrimaryMoney = null;
        TxtSecondaryMoney = null;

        ImgPrimaryMoney = null;
        ImgSecondaryMoney = null;

        PrimaryMoneyContainer = null;
        SecondaryMoneyContainer = null;

        m_tweenPrimaryMoney = null;
        m_tweenSecondaryMoney = null;
    }

    public void Init(int bonusPrimaryMoney, int bonusSecondaryMoney) {

        // An amount of zero or less keeps its container hidden, but its tween is still created
        // below.
        if (bonusPrimaryMoney > 0) {
            TxtPrimaryMoney.text = bonusPrimaryMoney + "";
            PrimaryMoneyContainer.gameObject.SetActive(true);
        }

        if (bonusSecondaryMoney > 0) {
            TxtSecondaryMoney.text = bonusSecondaryMoney + "";
            SecondaryMoneyContainer.gameObject.SetActive(true);
        }

        FadingComponent.Alpha = 0f;
        FadingComponent.enabled = true;
        m_tweenSecondaryMoney = new Tween(SecondaryMoneyContainer);
        m_tweenPrimaryMoney = new Tween(PrimaryMoneyContainer);

        // The rise is 100 units in portrait and 50 in landscape, over 1.5 s, and the primary
        // amount starts 0.15 s after the secondary one.
        float heightTween = Main.instance.IsPortrait ? 100f : 50f;
        m_tweenSecondaryMoney.TweenPos(new Vector3(SecondaryMoneyContainer.transform.localPosition.x, SecondaryMoneyContainer.transform.localPosition.y + heightTween), "easeOut", 1.5f, 0f, false);
        m_tweenPrimaryMoney.TweenPos(new Vector3(PrimaryMoneyContainer.transform.localPosition.x, PrimaryMoneyContainer.transform.localPosition.y + heightTween), "easeOut", 1.5f, 0.15f, false);
    }

    public void Update() {
        // The tweens are driven by hand here, so after Hide nulls them nothing moves.
        if (m_tweenPrimaryMoney != null && !m_tweenPrimaryMoney.IsFinished) {
            m_tweenPrimaryMoney.Update();
        }

        if (m_tweenSecondaryMoney != null && !m_tweenSecondaryMoney.IsFinished) {
            m_tweenSecondaryMoney.Update();
        }
    }
    #endregion

    #region Public Methods

    public void Hide() {
        // Sets the fade to start from full opacity with a 0.25 s duration.
        FadingComponent.Alpha = 1f;
        FadingComponent.FadingDuration = 0.25f;
        FadingComponent.enabled = true;
        m_tweenPrimaryMoney = null;
        m_tweenSecondaryMoney = null;
    }

    #endregion
}
