/*
 * Displays the player's primary and secondary money and counts recent winnings up with
 * AnimationAddCoins components. Start writes each balance minus the amount still waiting to be
 * animated. Init subscribes to Player.SignalOnMoneyChange and starts animations for any pending
 * winnings. AddCoins puts an animation into a two-slot array, with slot 0 for primary and slot 1
 * for secondary. It zeroes the player's pending counter and sets m_isAnimate. Update then drives
 * the slots in order: it raises SignalOnPlayAnimation as each one starts and
 * SignalOnAnimationFinished once both slots are empty. A money change with nothing pending cancels
 * that type's animation and writes the balance directly.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static ObvoVan.Gem;


public class MoneyBarDisplayer : MonoBehaviour {
    public Text TxtPrimaryMoney;
    public Text TxtSecondaryMoney;
    public AnimationAddCoins AnimationAddPrimaryMoney;
    public AnimationAddCoins AnimationAddSecondaryMoney;
    public Button BtnGoToShop;

    public Image ImgBackground;
    public Image ImgBtnPlus;
    public Shadow ShadowBtnPlus;

    /// <summary>
    /// These colours are used only in the Home scene. The components are 0–255 values divided by
    /// 255, and the background alpha is 0.74.
    /// </summary>
    private static Color COLOR_IMG_HOME = new Color(80f/255f, 170f/255f, 1f, 0.74f);
    private static Color COLOR_BTN_HOME = new Color(30f/255f, 120f/255f, 206f/255f);
    private static Color COLOR_SHADOW_HOME = new Color(19f/255f, 75f/255f, 128f/255f);

    public event SignalOnPlayAnimationHandler SignalOnPlayAnimation;
    public delegate void SignalOnPlayAnimationHandler(long numCoinsToAdd, MoneyType type);

    public event SignalOnAnimationFinishedHandler SignalOnAnimationFinished;
    public delegate void SignalOnAnimationFinishedHandler();

    public event SignalOnClickHandler       SignalOnClick;
    public delegate void SignalOnClickHandler();

    /// <summary>
    /// This flag gates Update. AddCoins sets it. It is cleared when every slot is done, or when
    /// _onMoneyChange cancels an animation.
    /// </summary>
    private bool                    m_isAnimate = false;
    /// <summary>
    /// Slot 0 holds the primary animation and slot 1 the secondary one. A null slot has nothing to
    /// play.
    /// </summary>
    private AnimationAddCoins[]     m_currentAnimations;  

    /// <summary>
    /// The value is forwarded to both animation components, so both must be assigned.
    /// </summary>
    public bool ShouldPlayAnimator {
        set {
            AnimationAddPrimaryMoney.ShouldPlayAnimator = value;
            AnimationAddSecondaryMoney.ShouldPlayAnimator = value;
        }
    }

    public float DelayToStartAnimation {
        set {
            AnimationAddPrimaryMoney.DelayToStartAnimation = value;
            AnimationAddSecondaryMoney.DelayToStartAnimation = value;
        }
    }

    private void Awake() {
        // Recolouring happens only in the Home scene and only when all three widgets are assigned.
        if (ImgBackground !=null && ImgBtnPlus != null && ShadowBtnPlus != null && Scene != null && Scene.CurrSceneName == "Home") {
            ImgBackground.color = COLOR_IMG_HOME;
            ImgBtnPlus.color = COLOR_BTN_HOME;
            ShadowBtnPlus.effectColor = COLOR_SHADOW_HOME;
        }

        // The slots are created here, so AddCoins and Update need Awake to have run first.
        m_currentAnimations = new AnimationAddCoins[2];
    }

    private void Start() {
        // For example, MoneyPrimary 1000 with 200 pending shows 800, and the animation later
        // counts up to 1000.
        SetCoins(Main.instance.Player.MoneyPrimary - Main.instance.Player.NumPrimaryMoneyWinToAnimate, MoneyType.PRIMARY);
        SetCoins(Main.instance.Player.MoneySecondary - Main.instance.Player.NumSecondaryMoneyWinToAnimate, MoneyType.SECONDARY);
    }

    public void Init(float delay = 0) {
        if (Main.instance != null && Main.instance.Player != null) {
            Main.instance.Player.SignalOnMoneyChange += _onMoneyChange;
            // The delay is set before AddCoins, so both animations started here use it.
            DelayToStartAnimation = delay;

            if (Main.instance.Player.NumPrimaryMoneyWinToAnimate > 0) {
                AddCoins(Main.instance.Player.MoneyPrimary, Main.instance.Player.NumPrimaryMoneyWinToAnimate, MoneyType.PRIMARY);
            }
            if (Main.instance.Player.NumSecondaryMoneyWinToAnimate > 0) {
                AddCoins(Main.instance.Player.MoneySecondary, Main.instance.Player.NumSecondaryMoneyWinToAnimate, MoneyType.SECONDARY);
            }
        }
    }

    public void Update() {
        if (!m_isAnimate) { return; }

        // This counts slots that are empty or finished during this frame.
        int count = 0;
        int total = m_currentAnimations.Length;
        // Slots run one at a time. The break on an unfinished animation keeps the secondary slot
        // from starting until the primary slot is empty.
        for (int i = 0; i < total; i ++) {
            if (m_currentAnimations[i] == null) {
                count++; continue;
            }
            // An inactive component is being started now. The signal fires once with its amount,
            // using the slot index for the money type, before the component is activated.
            if (!m_currentAnimations[i].isActiveAndEnabled) {
                if(SignalOnPlayAnimation != null) {
                    SignalOnPlayAnimation(m_currentAnimations[i].NumCoinsToAdd, i == 0 ? MoneyType.PRIMARY : MoneyType.SECONDARY);
                }
                m_currentAnimations[i].gameObject.SetActive(true);
            }
            // A true result from UpdateTxt is treated as finished, and the slot is freed.
            if (m_currentAnimations[i].UpdateTxt()) {
                m_currentAnimations[i] = null;
                count ++;
            } else {
                break;
            }
        }

        // Once both slots are empty, listeners are told, animation stops, and the sound effects
        // are silenced.
        if (count  == total) {
            if(SignalOnAnimationFinished != null) {
                SignalOnAnimationFinished();
            }
            m_isAnimate = false;
            SoundManager.StopSFX();
        }
    }

    public void OnDestroy() {
        if (Main.HasInstance && Main.instance.Player != null) {
            Main.instance.Player.SignalOnMoneyChange -= _onMoneyChange;
        }

        SignalOnPlayAnimation = null;
        SignalOnAnimationFinished = null;
        SignalOnClick = null;

        TxtPrimaryMoney = null;
        TxtSecondaryMoney = null;
        AnimationAddPrimaryMoney = null;
        AnimationAddSecondaryMoney = null;
        BtnGoToShop = null;

        ImgBackground = null;
        ImgBtnPlus = null;
        ShadowBtnPlus = null;

        m_currentAnimations = null;
    }

    public void OnClickToPurchase() {
        if(SignalOnClick != null) {
            SignalOnClick();
        }

        SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK, 1);

        // Tapping while already in the Shop scene only plays the sound and raises SignalOnClick.
        if (Scene.CurrSceneName != "Shop") {
            Scene.ChangeScene("Shop", false);
        }
    }
    
    public void AddCoins(long currentCoins, long numCoinsToAdd, MoneyType type) {
        if (type == MoneyType.PRIMARY) {
            // The text starts at currentCoins - numCoinsToAdd and ends at currentCoins. The second
            // argument is numCoinsToAdd / 180 rounded up, so 500 coins gives 3. The secondary
            // branch divides by 60, so 500 gives 9.
            AnimationAddPrimaryMoney.InitAnimation(numCoinsToAdd, Mathf.CeilToInt(numCoinsToAdd / 180f), currentCoins - numCoinsToAdd, currentCoins, TxtPrimaryMoney);
            AnimationAddPrimaryMoney.ShouldContinue = true;
            m_currentAnimations[0] = AnimationAddPrimaryMoney;
            // The pending counter is zeroed, so Start, Init and _onMoneyChange will not animate
            // the same winnings again.
            Main.instance.Player.NumPrimaryMoneyWinToAnimate = 0;
        } else if (type == MoneyType.SECONDARY) {
            AnimationAddSecondaryMoney.InitAnimation(numCoinsToAdd, Mathf.CeilToInt(numCoinsToAdd / 60f), currentCoins - numCoinsToAdd, currentCoins, TxtSecondaryMoney);
            AnimationAddSecondaryMoney.ShouldContinue = true;
            m_currentAnimations[1] = AnimationAddSecondaryMoney;
            Main.instance.Player.NumSecondaryMoneyWinToAnimate = 0;
        }
        // This is set even when the type matches neither branch.
        m_isAnimate = true;
    }

    public void SetCoins(long amount, MoneyType type) {
        if (type == MoneyType.PRIMARY) {
            TxtPrimaryMoney.text = amount +  string.Empty;
        } else if (type == MoneyType.SECONDARY) {
            TxtSecondaryMoney.text = amount +  string.Empty;
        }
    }

    /// <summary>
    /// The amount argument is unused; balances are read from Player. Any type other than PRIMARY
    /// takes the secondary branch.
    /// </summary>
    private void _onMoneyChange(long amount, MoneyType type) {
        if(type == MoneyType.PRIMARY) {
            if (Main.instance.Player.NumPrimaryMoneyWinToAnimate > 0) {
            AddCoins(Main.instance.Player.MoneyPrimary, Main.instance.Player.NumPrimaryMoneyWinToAnimate, MoneyType.PRIMARY);
        } else {
            if (AnimationAddPrimaryMoney != null && AnimationAddPrimaryMoney.gameObject.activeSelf) {
                // Clearing the flag stops Update for both slots, including an animation still
                // running for the other money type.
                m_isAnimate = false;
                AnimationAddPrimaryMoney.ShouldContinue = false;
                AnimationAddPrimaryMoney.gameObject.SetActive(false);
                m_currentAnimations[0] = null;
            }
            SetCoins(Main.instance.Player.MoneyPrimary, MoneyType.PRIMARY);
        }
        } else {
            if (Main.instance.Player.NumSecondaryMoneyWinToAnimate > 0) {
            AddCoins(Main.instance.Player.MoneySecondary, Main.instance.Player.NumSecondaryMoneyWinToAnimate, MoneyType.SECONDARY);
        } else {
            if (AnimationAddSecondaryMoney != null && AnimationAddSecondaryMoney.gameObject.activeSelf) {
                m_isAnimate = false;
                AnimationAddSecondaryMoney.ShouldContinue = false;
                AnimationAddSecondaryMoney.gameObject.SetActive(false);
                m_currentAnimations[1] = null;
            }
            SetCoins(Main.instance.Player.MoneySecondary, MoneyType.SECONDARY);
        }
        }


    }
}
