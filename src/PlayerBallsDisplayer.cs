/*
 * Lists the player's owned ball skins as BallsOwnedDisplayer items under ProductsContainer, marks
 * the one in use as selected, and forwards a tapped skin through SignalOnSelectSkin. A purchase is
 * shown in two steps. HasBought stores the new ball's key, and the next Refresh whose current ball
 * differs starts a coroutine on Gem.instance. That coroutine shrinks the item to zero, plays a
 * sound, waits 0.8 seconds and then scales it back up with a tween. The tween is advanced by hand
 * in Update; when it finishes, or when StopAnimeBallBought is called, the item is marked selected
 * and its effect is turned off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ObvoVan;




public class PlayerBallsDisplayer : BaseBallsDisplayer
{
    public delegate void SignalOnSelectSkinHandler(InGameProduct skin);
    /// <summary>
    /// A public delegate field rather than an event, so outside code may assign it directly as well
    /// as add to it.
    /// </summary>
    public SignalOnSelectSkinHandler SignalOnSelectSkin;

    public ImgBallEffect IcnBallEffect;

    private List<BallsOwnedDisplayer> m_products;

    private InGameProduct m_currentBall;
    /// <summary>
    /// Key of a just-bought ball whose animation is pending; it is cleared as soon as the animation
    /// coroutine starts.
    /// </summary>
    private string m_ballKeyBought;

    /// <summary>
    /// Advanced manually from Update; null whenever no scale-up is running.
    /// </summary>
    private ObvoVan.Tween m_tweenBall;
    private BallsOwnedDisplayer m_ballDisplayerBought;
    protected Coroutine m_animationBoughtCallLater;

    protected bool m_hasStopBallAnimation = false;

    ///////////////
    // Accessors 
    ///////////////
    #region Accessors

    public InGameProduct CurrentBallSelected
    {
        get { return m_currentBall; }
    }

    #endregion

    ///////////////
    // Overriden Monobehaviour methods 
    ///////////////
    #region Monobehaviour 

    public override void Awake()
    {
        base.Awake();
        IcnBallEffect.gameObject.SetActive(false);

        TxtTile.text = Gem.Localise.Get(LocaliseConstants.BALLS_YOUR_BALLS_TITLE);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        SignalOnSelectSkin = null;

        if (Gem.HasInstance && (m_animationBoughtCallLater != null))
        {
            Gem.instance.StopCoroutine(m_animationBoughtCallLater);
        }

        IcnBallEffect = null;

        m_products = null;

        m_currentBall = null;
        m_ballKeyBought = null;

        m_tweenBall = null;

        m_ballDisplayerBought = null;

        m_animationBoughtCallLater = null;

    }

    /// <summary>
    /// The purchase tween advances only while this component updates, so it pauses while the object
    /// is inactive.
    /// </summary>
    public override void Update()
    {
        base.Update();
        if ((m_tweenBall != null) && (!m_tweenBall.IsFinished))
        {
            m_tweenBall.Update();
        }
    }

    #endregion

    #region Public methods

    public void Refresh(InGameProduct currentBall = null)
    {
        // Brings the list up to date with m_skins by adding displayers only for skins not yet
        // shown; with 3 items shown and 5 skins, 2 are created. Existing items are never removed,
        // and the comparison runs only when the counts differ.
        if (m_products.Count != m_skins.Count)
        {
            List<InGameProduct> skinAdded = new List<InGameProduct>();
            List<InGameProduct> skinDisplayed = new List<InGameProduct>();
            foreach (BallsOwnedDisplayer item in m_products)
            {
                skinDisplayed.Add(item.InGameProduct);
            }

            foreach (InGameProduct skin in m_skins)
            {
                if (skinDisplayed.IndexOf(skin) == -1)
                {
                    skinAdded.Add(skin);
                }
            }

            foreach (InGameProduct skin in skinAdded)
            {
                _createProductDisplayer(skin);
            }
        }

        // Without an argument, the ball the main player currently uses is taken.
        if (currentBall == null)
        {
            currentBall = Main.instance.Player.PlayerBall.GetBallGraphicsForMainPlayer();
        }


        // Selection is redrawn only when the ball changes, so the purchase animation also starts
        // only on such a change.
        if (currentBall != m_currentBall)
        {
            m_currentBall = currentBall;
            foreach (BallsOwnedDisplayer item in m_products)
            {
                // The bought item is left out of the selection update; it becomes selected when
                // its animation ends.
                if ((m_ballKeyBought != null) && (item.InGameProduct.Key == m_ballKeyBought))
                {
                    if (Gem.HasInstance)
                    {
                        m_animationBoughtCallLater = Gem.instance.StartCoroutine(_startAnimeBallBought(item));
                    }
                }
                else
                {
                    item.IsSelected = item.InGameProduct.Key == m_currentBall.Key;
                }
            }
        }
    }

    public void HasBought(string ballKey)
    {
        m_ballKeyBought = ballKey;
    }

    /// <summary>
    /// Ends the purchase animation at once, with the same final state as a finished tween: the item
    /// selected and its effect off.
    /// </summary>
    public void StopAnimeBallBought()
    {
        // Stop ball animation

        if (m_tweenBall != null)
        {
            // Unsubscribed before the reference is dropped, so the abandoned tween keeps no
            // handler pointing back into this displayer.
            m_tweenBall.SignalOnFinished -= _onScaleUpFinish;
            m_tweenBall = null;
        }

        if (m_animationBoughtCallLater != null)
        {
            Gem.instance.StopCoroutine(m_animationBoughtCallLater);
        }

        m_animationBoughtCallLater = null;

        if (m_ballDisplayerBought != null)
        {
            m_ballDisplayerBought.IsSelected = true;
            m_ballDisplayerBought.ActiveFX(false);
        }
    }

    #endregion

    ///////////////
    // Private and protected methods
    ///////////////
    #region private method

    protected override void _initProductsDisplayer()
    {
        m_products = new List<BallsOwnedDisplayer>();
        // Must be set before the items are created, since _createProductDisplayer compares each
        // skin's Key with it.
        m_currentBall = Main.instance.Player.PlayerBall.GetBallGraphicsForMainPlayer();

        foreach (InGameProduct skin in m_skins)
        {
            _createProductDisplayer(skin);
        }

        m_needUpdateSize = true;
    }

    protected override void _createProductDisplayer(InGameProduct product)
    {
        GameObject skinDisplayerGO = Instantiate(InGameProductDisplayer, Vector3.zero, Quaternion.identity) as GameObject;
        BallsOwnedDisplayer skinDisplayer = skinDisplayerGO.GetComponent<BallsOwnedDisplayer>();

        skinDisplayer.InGameProduct = product;

        // Compared by Key, so the flag holds even when the product instance differs from the one
        // returned for the player.
        skinDisplayer.IsSelected = product.Key == m_currentBall.Key;

        // The lambda captures this call's product, so each button reports its own skin.
        skinDisplayer.BtnToSelect.onClick.AddListener
        (
            () =>
            {
                _onSelectSkin(product);
                return;
            }
        );

        // Passing false keeps the prefab's local transform values instead of preserving its world
        // position; the scale is then forced to one.
        skinDisplayerGO.transform.SetParent(ProductsContainer.transform, false);
        skinDisplayerGO.transform.localScale = Vector3.one;

        m_products.Add(skinDisplayer);
    }

    protected void _onSelectSkin(InGameProduct product)
    {
        Gem.SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK, 1f);

        if (SignalOnSelectSkin != null && product != null)
        {
            SignalOnSelectSkin(product);
        }
    }

    IEnumerator _startAnimeBallBought(BallsOwnedDisplayer ballBought)
    {
        m_ballKeyBought = null;
        m_ballDisplayerBought = ballBought;

        // The image starts at scale zero so that the later tween grows it from nothing.
        m_ballDisplayerBought.ProdutImage.gameObject.transform.localScale = Vector3.zero;

        Gem.SoundManager.PlaySound(Main.instance.MainSounds.SOUND_BALL_BOUGHT, 1f);

        yield return new WaitForSeconds(0.8f);

        if (m_animationBoughtCallLater != null)
        {
            Gem.instance.StopCoroutine(m_animationBoughtCallLater);
        }

        m_animationBoughtCallLater = null;

        // An existing tween is reused for the new scale-up; otherwise one is created on the item's
        // image.
        if (m_tweenBall == null)
        {
            m_tweenBall = new ObvoVan.Tween(m_ballDisplayerBought.ProdutImage.gameObject);
        }

        m_tweenBall.SignalOnFinished += _onScaleUpFinish;
        m_ballDisplayerBought.ActiveFX(true);
        m_tweenBall.TweenScale(Vector3.one, "linear", 0.5f);
    }

    void _onScaleUpFinish(ObvoVan.Tween tween)
    {
        // Unsubscribes and drops the tween so that the next purchase builds a fresh one.
        tween.SignalOnFinished -= _onScaleUpFinish;
        m_tweenBall = null;
        if (m_ballDisplayerBought != null)
        {
            m_ballDisplayerBought.IsSelected = true;
            m_ballDisplayerBought.ActiveFX(false);
        }
    }

    #endregion
}
