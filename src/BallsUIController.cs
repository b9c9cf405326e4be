/*
 * Lays out a vertical screen made of a performance block, a player balls list and a store balls
 * list inside one scrolling container. Both lists begin hidden. Whenever either list reports a
 * size change, _containerSizeUpdate resizes the container and stacks the visible lists under the
 * performance block. The first of these updates also scrolls to the top and enables the drop
 * shadow logic in Update.
 */
using UnityEngine;
using UnityEngine.UI;

public class BallsUIController : UIControllerBase {

    public MoneyBarDisplayer MoneyBarDisplayer;
    public Button BtnBack;

    public PerformanceBallDisplayer PerformanceBallDisplayer;
	public PlayerBallsDisplayer PlayerBallsDisplayer;
	public StoreBallsDisplayer StoreBallsDisplayer;
    public PopupBuyInGameProduct PopupBuyInGameProduct;
	public GameObject GlobalContainer;

    public ScrollRect ScrollRect;
    public GameObject ImgDropShadow;

    protected RectTransform m_containerRectTransform;
	/// <summary>
	/// Height of the performance block, read once in Awake and used as the top offset of the lists
	/// below it.
	/// </summary>
	protected float m_performenceSizeY;
	protected bool m_hasBeenInited = false;

    public void Awake() {
        m_containerRectTransform = GlobalContainer.GetComponent<RectTransform>();
        RectTransform t = this.PerformanceBallDisplayer.GetComponent<RectTransform>();
		m_performenceSizeY = t.rect.height;

        this.PlayerBallsDisplayer.gameObject.SetActive(false);
		this.StoreBallsDisplayer.gameObject.SetActive(false);
    }

    public override void Start() {
        base.Start();

        this.PlayerBallsDisplayer.SignalOnContainerSizeUpdate += _containerSizeUpdate;
		this.StoreBallsDisplayer.SignalOnContainerSizeUpdate += _containerSizeUpdate;

        this.MoneyBarDisplayer.Init(0);
    }

    public override void OnDestroy() {
        base.OnDestroy();

        this.PlayerBallsDisplayer.SignalOnContainerSizeUpdate -= _containerSizeUpdate;
		this.StoreBallsDisplayer.SignalOnContainerSizeUpdate -= _containerSizeUpdate;

        this.MoneyBarDisplayer = null;
        BtnBack = null;
		this.PerformanceBallDisplayer = null;
		this.PlayerBallsDisplayer = null;
		this.StoreBallsDisplayer = null;
		GlobalContainer = null;
        ScrollRect = null;
        ImgDropShadow = null;
		
		m_containerRectTransform = null;
	}

	/// <summary>
	/// Turns the back and shop buttons and raycasting through Main on or off together.
	/// </summary>
	public void EnableUI(bool enable) {
        if( BtnBack != null ) {
            BtnBack.interactable = enable;
        }

        if (this.MoneyBarDisplayer != null && this.MoneyBarDisplayer.BtnGoToShop != null) {
            this.MoneyBarDisplayer.BtnGoToShop.interactable = enable;
        }

        Main.instance.ManageRaycasts(enable);
	}

    public void Update() {
        if (!m_hasBeenInited) {
            return;
        }

        float verticalPos = ScrollRect.verticalNormalizedPosition;
        if ( ImgDropShadow != null ) {
            // The shadow is shown whenever the list is not fully at the top, where the normalized
            // position is 1.
            if(verticalPos >= 1.0f && ImgDropShadow.activeSelf) {
                ImgDropShadow.SetActive(false);
            } else if(verticalPos < 1.0f && !ImgDropShadow.activeSelf) {
                ImgDropShadow.SetActive(true);
            }
        }
    }
    
    /// <summary>
    /// Container height is the performance height plus each visible list's height. With 300, a
    /// visible player list of 500 and a visible store list of 400, the height is 1200, the player
    /// list sits at y -300 and the store list at y -800.
    /// </summary>
    public void _containerSizeUpdate () {
        float totalHeight = m_performenceSizeY;
        
        if ( this.PlayerBallsDisplayer.gameObject.activeSelf) {
            totalHeight += this.PlayerBallsDisplayer.CurrentRectTransforms.rect.height;
        }
        if (this.StoreBallsDisplayer.gameObject.activeSelf) {
            totalHeight += this.StoreBallsDisplayer.CurrentRectTransforms.rect.height;
        }
		
        RectTransformUtil.SetHeight( m_containerRectTransform, totalHeight);
		
        Vector2 pos = new Vector2( this.PlayerBallsDisplayer.CurrentRectTransforms.rect.width * 0.5f, m_performenceSizeY * -1);
        RectTransformUtil.SetRightTopPosition( this.PlayerBallsDisplayer.CurrentRectTransforms, pos);
		
        pos.x = this.StoreBallsDisplayer.CurrentRectTransforms.rect.width * 0.5f;
        // The store list is placed below the player list's height only while that list is
        // shown.
        pos.y = ( m_performenceSizeY + (this.PlayerBallsDisplayer.gameObject.activeSelf ? this.PlayerBallsDisplayer.CurrentRectTransforms.rect.height : 0f) ) * -1;
        RectTransformUtil.SetRightTopPosition( this.StoreBallsDisplayer.CurrentRectTransforms, pos);

        // Only the first layout pass resets the scroll to the top; later passes keep the user's
        // position.
        if (!m_hasBeenInited) {
            ScrollRect.verticalNormalizedPosition = 1.0f;
        }

        m_hasBeenInited = true;
    }
}
